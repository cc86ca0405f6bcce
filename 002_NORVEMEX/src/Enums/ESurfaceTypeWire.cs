namespace SYVIRO.Calculate.Enums
{
    public enum ESurfaceTypeWire
    {
        Stranded = 0,
        Solid = 1
    }
}
