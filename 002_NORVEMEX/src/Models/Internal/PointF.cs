/*
 * A mutable point implementing IPointF. IsEmpty has no setter and the only constructor sets it to
 * false, so every instance reports non-empty.
 */
using SYVIRO.Calculate.Contract;

namespace SYVIRO.Calculate.Models.Internal
{
    public class PointF : IPointF
    {
        public PointF(float x, float y)
        {
            IsEmpty = false;
            X = x;
            Y = y;
        }

        public bool IsEmpty { get; }
        public float X { get; set; }
        public float Y { get; set; }
    }
}
