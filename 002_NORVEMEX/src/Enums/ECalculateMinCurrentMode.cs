/*
 * Selects the minimum-current criterion: result, mechanical strength, clearance limit or Pue. Dtn
 * equals Result (0) and Admissible equals Pue (3).
 */
using System.ComponentModel;

namespace SYVIRO.Calculate.Enums
{
    public enum ECalculateMinCurrentMode
    {
        [Description("Результирующее")]
        Result,

        [Description("По механической прочности")]
        MechStrength,

        [Description("По ограничению габарита")]
        Distance,

        [Description("По ПУЭ")]
        Pue,

        [Description("Результирующее")]
        Dtn = Result,

        [Description("По ПУЭ")]
        Admissible = Pue
    }
}
