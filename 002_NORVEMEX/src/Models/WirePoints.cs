/*
 * A mutable IWirePoints container holding a wire's sampled points, its middle and lowest wire and
 * ground points with their distances, and barrier distances keyed by Guid.
 */
using System;
using System.Collections.Generic;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Models.Internal;

namespace SYVIRO.Calculate.Models
{
    public class WirePoints : IWirePoints
    {
        public IEnumerable<IPointF> Points { get; set; }
        public IPointF MidPointTeoreticWire { get; set; }
        public IPointF MidPointWire { get; set; }
        public IPointF MidEarthPoint { get; set; }
        public float LengthToEarth { get; set; }
        //Точки до самого низкого провода
        public IPointF MinPointWire { get; set; }
        public IPointF MinPointEarth { get; set; }
        public float MinLengthToEarth { get; set; }
        public Dictionary<Guid, float> DistancesOfBarrier { get; set; }

        public WirePoints()
        {
            // DistancesOfBarrier starts as an empty dictionary so entries can be added right away,
            // though the public setter can still replace it.
            DistancesOfBarrier = new Dictionary<Guid, float>();
        }
    }
}
