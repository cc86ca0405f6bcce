namespace SYVIRO.Calculate.Enums
{
    public enum ETypeWire
    {
        Aluminum,
        Copper,
        Steel,
        AluminiumSteel,
        Other
    }
}
