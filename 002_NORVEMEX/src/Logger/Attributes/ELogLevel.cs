namespace SYVIRO.Calculate.Logger.Attributes
{
    public enum ELogLevel
    {
        SwitchOff = 0,

        OnlyAPI = 1,

        All = 2,

        Important = 3,

        Main = 4
    }
}
