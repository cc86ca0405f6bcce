/*
 * Wire surface kind. NORMAL and Round are aliases of Solid (1).
 */
namespace SYVIRO.Calculate.Enums
{
    public enum ESurfaceTypeWire
    {
        Stranded = 0,
        Solid = 1,
        NORMAL = Solid,
        Round = Solid
    }
}
