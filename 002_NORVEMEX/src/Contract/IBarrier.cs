/*
 * Describes one barrier under a span: where it lies, how high and at what altitude, the height
 * from wire to barrier, and the optional allowable distance and norming settings.
 */
using System;
using SYVIRO.Calculate.Enums;

namespace SYVIRO.Calculate.Contract
{
	public interface IBarrier
    {
        Guid ID { get; set; }
        
        float Distance { get; set; }

        float Height { get; set; }

        float Altitude { get; set; }

        float WireToBarrierHeight { get; set; }

        /// <summary>
        /// Nullable, so a barrier may have no allowable distance set. SpanLengthNormingValue is
        /// nullable in the same way.
        /// </summary>
        float? AllowableDistanceBarrier { get; set; }

        EDistanceCurrentNorming CurrentNorming { get; set; }

        EDistanceTemperatureNorming TemperatureNorming { get; set; }

        float? SpanLengthNormingValue { get; set; }
    }
}
