/*
 * Adapts a Barrier entity to the calculation's IBarrier contract by copying its geometry, with
 * HeightBarrier and DistanceBarrier becoming Height and Distance.
 */
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;
using System;

namespace SYVIRO.Models.ContractModels
{
    public class BarrierContract : IBarrier
    {
        public BarrierContract(Barrier barrier)
        {
            this.ID = barrier.Id;
            this.Height = barrier.HeightBarrier;
            this.Distance = barrier.DistanceBarrier;
            this.Altitude = barrier.Altitude;
            this.WireToBarrierHeight = barrier.WireToBarrierHeight;
            // Norming settings are not taken from the barrier. The allowable distance and
            // span-length value start null and the norming kinds start at PUE7 and TN0, so callers
            // that need other settings must set them after construction.
            this.AllowableDistanceBarrier = null;
            this.CurrentNorming = EDistanceCurrentNorming.PUE7;
            this.TemperatureNorming = EDistanceTemperatureNorming.TN0;
            this.SpanLengthNormingValue = null;
        }
        public Guid ID { get; set; }
        public float Altitude { get; set; }
        public float Distance { get; set; }
        public float Height { get; set; }
        public float WireToBarrierHeight { get; set; }
        public float? AllowableDistanceBarrier { get; set; }
        public EDistanceCurrentNorming CurrentNorming { get; set; }
        public EDistanceTemperatureNorming TemperatureNorming { get; set; }
        public float? SpanLengthNormingValue { get; set; }
    }
}
