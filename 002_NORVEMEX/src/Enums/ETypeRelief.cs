/*
 * Relief entry kind, numbered from 1. PointMeasuring equals Point (2).
 */
namespace SYVIRO.Calculate.Enums
{
    public enum ETypeRelief
    {
        Barrier = 1,
        Point = 2,
        PointMeasuring = Point
    }
}
