/*
 * Holds the computed result for one barrier, keyed by ID. It repeats IBarrier's ID and norming
 * fields alongside results such as Hgbar, Itp, Tdp and an int status.
 */
using System;

using SYVIRO.Calculate.Enums;

namespace SYVIRO.Calculate.Contract
{
    public interface ICalcBarrier
    {
        Guid ID { get; set; }
        
        float Hgbar { get; set; }

        /// <summary>
        /// Itp and Tdp are nullable, so a result can leave either one unset.
        /// </summary>
        float? Itp { get; set; }

        float? Tdp { get; set; }
        
        int StatusBarrier { get; set; }

        float? AllowableDistanceBarrier { get; set; }

        EDistanceCurrentNorming CurrentNorming { get; set; }

        EDistanceTemperatureNorming TemperatureNorming { get; set; }

        float? SpanLengthNormingValue { get; set; }
    }
}
