/*
 * Measurement durations as ordinal codes 1 to 12, shortest first, ending with the code for no time
 * limit.
 */
namespace SYVIRO.Models.Enums
{
    public enum ETimeTerminal
    {
        [System.ComponentModel.Description("1 с")]
        Time1s = 1,
        [System.ComponentModel.Description("20 с")]
        Time20s = 2,
        [System.ComponentModel.Description("1 мин")]
        Time1min = 3,
        [System.ComponentModel.Description("5 мин")]
        Time5min = 4,
        /// <summary>
        /// The stored numbers are positions, not durations: Time20min is 5, not 20 or 1200. A
        /// duration must be mapped from the member, not read from its int value.
        /// </summary>
        [System.ComponentModel.Description("20 мин")]
        Time20min = 5,
        [System.ComponentModel.Description("30 мин")]
        Time30min = 6,
        [System.ComponentModel.Description("1 ч")]
        Time1h = 7,
        [System.ComponentModel.Description("2 ч")]
        Time2h = 8,
        [System.ComponentModel.Description("4 ч")]
        Time4h = 9,
        [System.ComponentModel.Description("8 ч")]
        Time8h = 10,
        [System.ComponentModel.Description("24 ч")]
        Time24h = 11,
        [System.ComponentModel.Description("Без ограничения по времени")]
        NoTimelimit = 12
    }
}
