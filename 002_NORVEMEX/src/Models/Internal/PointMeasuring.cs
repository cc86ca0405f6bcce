/*
 * A settable record of a measured point's distance, height and altitude, implementing
 * IPointMeasuring.
 */
using SYVIRO.Calculate.Contract;

namespace SYVIRO.Calculate.Models.Internal
{
    public class PointMeasuring : IPointMeasuring
    {
        public float Distance { get; set; }
        public float Height { get; set; }
        public float Altitude { get; set; }
    }
}
