/*
 * Outcome of a calculation: completed, failed, or interrupted (Before, value 2).
 */
using System.ComponentModel;

namespace SYVIRO.Calculate.Enums
{
    public enum EResultCalculation
    {
        [Description("Выполнено")]
        Success,

        [Description("Ошибка")]
        Error,

        [Description("Выполнение прервано")]
        Before
    }
}
