/*
 * Span calculation variant: one point (0) or two points (1).
 */
namespace SYVIRO.Calculate.Enums
{
    public enum EnumTypeCalculateSpan
    {
        OnePoint,

        TwoPoint
    }
}
