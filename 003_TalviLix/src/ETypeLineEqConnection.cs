/*
 * Nine connection schemes for the equipment at the two ends of a line, numbered 1 to 9, each with
 * a Russian description. The second block adds only alias names for the same nine values. No
 * member is 0, so a default or unset field of this type matches no member.
 */
using System.ComponentModel;

namespace SYVIRO.Models
{
    public enum ETypeLineEqConnection
    {
        [Description("Прямое - Прямое")]
        StraightStraight = 1,

        [Description("Развилка - Прямое")]
        ForkStraight = 2,

        [Description("Прямое - Развилка")]
        StraightFork = 3,

        [Description("Развилка - Развилка")]
        ForkFork = 4,

        [Description("Комбинированное - Комбинированное")]
        CombiCombi = 5,

        [Description("Комбинированное - Прямое")]
        CombiStraight = 6,

        [Description("Комбинированное - Развилка")]
        CombiFork = 7,

        [Description("Прямое - Комбинированное")]
        StraightCombi = 8,

        [Description("Развилка - Комбинированное")]
        ForkCombi = 9,

        // Схемы присоединения оборудования по концам линии, которыми их называет расчёт
        [Description("Прямое - Прямое")]
        SingleBus = StraightStraight,

        /// <summary>
        /// Each alias shares its target's number, so ToString or Enum.GetName on value 2 may return
        /// either ForkStraight or Disconnector_SwitchOff; compare by value, not by name string.
        /// </summary>
        [Description("Развилка - Прямое")]
        Disconnector_SwitchOff = ForkStraight,

        [Description("Прямое - Развилка")]
        SwitchOff_Disconnector = StraightFork,

        [Description("Развилка - Развилка")]
        Disconnector_SwitchOff_CurrentTransformer = ForkFork,

        [Description("Комбинированное - Комбинированное")]
        Disconnector_SwitchOff_Blocker = CombiCombi,

        [Description("Комбинированное - Прямое")]
        CurrentTransformer_Disconnector_SwitchOff = CombiStraight,

        [Description("Комбинированное - Развилка")]
        CurrentTransformer_Disconnector_SwitchOff_Blocker = CombiFork,

        /// <summary>
        /// Parsing either name gives the same value; for example,
        /// "SwitchOff_Disconnector_CurrentTransformer" parses to 8, just like StraightCombi.
        /// </summary>
        [Description("Прямое - Комбинированное")]
        SwitchOff_Disconnector_CurrentTransformer = StraightCombi,

        [Description("Развилка - Комбинированное")]
        Disconnector_SwitchOff_CurrentTransformer_Blocker = ForkCombi,
    }
}
