/*
 * A mutable two-coordinate float point whose emptiness is read-only.
 */
namespace SYVIRO.Calculate.Contract
{
    public interface IPointF
    {
        bool IsEmpty { get; }
        float X { get; set; }
        float Y { get; set; }
    }
}
