/*
 * Marks a logged step as before execution, after execution, or an execution error.
 */
using System.ComponentModel;

namespace SYVIRO.Calculate.Enums
{
    public enum ETypeLog
    {
        [Description("До выполнения")]
        Before,

        [Description("После выполнения")]
        After,

        [Description("Ошибка при выполнении")]
        Error
    }
}
