namespace SYVIRO.Calculate.Enums
{
    public enum ETypeAir
    {
        Dirty,

        Sunny,

        Polluted,

        Other
    }
}
