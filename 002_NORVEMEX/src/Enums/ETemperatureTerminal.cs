/*
 * Ambient temperatures from -20 to 45 degrees in steps of 5. Each underlying value equals its
 * temperature, so a cast to int yields degrees.
 */
using System.ComponentModel;

namespace SYVIRO.Calculate.Enums
{
    public enum ETemperatureTerminal
    {
        [Description("-20")]
        TempM20 = -20,

        [Description("-15")]
        TempM15 = -15,

        [Description("-10")]
        TempM10 = -10,

        [Description("-5")]
        TempM5 = -5,

        [Description("0")]
        Temp0 = 0,

        [Description("5")]
        Temp5 = 5,

        [Description("10")]
        Temp10 = 10,

        [Description("15")]
        Temp15 = 15,

        [Description("20")]
        Temp20 = 20,

        [Description("25")]
        Temp25 = 25,

        [Description("30")]
        Temp30 = 30,

        [Description("35")]
        Temp35 = 35,

        [Description("40")]
        Temp40 = 40,

        [Description("45")]
        Temp45 = 45,

        /// <summary>
        /// Alias of Temp45, so Enum.ToString may return either name for 45.
        /// </summary>
        [Description("45")]
        Min45 = Temp45,

        /// <summary>
        /// Alias of Temp25 with the same value, 25.
        /// </summary>
        [Description("25")]
        Norma = Temp25
    }
}
