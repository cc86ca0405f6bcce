/*
 * Log verbosity setting with five base values, 0 to 4. Custom, Prog_Test and Minimum all alias
 * Main (4), and Error aliases Important (3).
 */
namespace SYVIRO.Calculate.Logger.Attributes
{
    public enum ELogLevel
    {
        SwitchOff = 0,

        OnlyAPI = 1,

        All = 2,

        Important = 3,

        Main = 4,

        None = SwitchOff,
        Nothing = SwitchOff,
        Manual = OnlyAPI,
        Info = All,
        // уровень расчётов сайта: пишутся основные шаги
        Custom = Main,
        Prog_Test = Main,
        Error = Important,
        Minimum = Main
    }
}
