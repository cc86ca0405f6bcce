/*
 * Barrier result implementing ICalcBarrier. InternalCalculateAPI.CalculateBarrier fills ID, Hgbar,
 * Itp and Tdp, and leaves the status and norming fields at their defaults.
 */
using System;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;

namespace SYVIRO.Calculate.Models
{
    public class ResBarrier : ICalcBarrier
    {
        public Guid ID { get; set; }
        public Single Hgbar { get; set; }
        public Single? Itp { get; set; }
        public Single? Tdp { get; set; }
        public int StatusBarrier { get; set; }
        public Single? AllowableDistanceBarrier { get; set; }
        public EDistanceCurrentNorming CurrentNorming { get; set; }
        public EDistanceTemperatureNorming TemperatureNorming { get; set; }
        public Single? SpanLengthNormingValue { get; set; }
    }
}
