/*
 * Temperatures from -20 to 40 in steps of 5; each member's int value equals the number in its
 * name.
 */
namespace SYVIRO.Models.Enums
{
    public enum ETemperatureTerminal
    {
        TempM20 = -20,
        TempM15 = -15,
        TempM10 = -10,
        TempM5 = -5,
        Temp0 = 0,
        Temp5 = 5,
        Temp10 = 10,
        Temp15 = 15,
        Temp20 = 20,
        Temp25 = 25,
        Temp30 = 30,
        Temp35 = 35,
        Temp40 = 40
    }
}
