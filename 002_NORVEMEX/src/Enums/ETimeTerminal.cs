/*
 * Duration classes from one second to 24 hours, plus unlimited. The values are ordinals from 1,
 * not durations: for example, Time1h is 7 and NoTimelimit is 12.
 */
using System.ComponentModel;

namespace SYVIRO.Calculate.Enums
{
    public enum ETimeTerminal
    {
        /// <summary>
        /// Starting at 1 leaves 0, the default value, without a name.
        /// </summary>
        [Description("1 с")]
        Time1s = 1,

        [Description("20 с")]
        Time20s,

        [Description("1 мин")]
        Time1min,

        [Description("5 мин")]
        Time5min,

        [Description("20 мин")]
        Time20min,

        [Description("30 мин")]
        Time30min,

        [Description("1 ч")]
        Time1h,

        [Description("2 ч")]
        Time2h,

        [Description("4 ч")]
        Time4h,

        [Description("8 ч")]
        Time8h,

        [Description("24 ч")]
        Time24h,

        [Description("Без ограничения по времени")]
        NoTimelimit
    }
}
