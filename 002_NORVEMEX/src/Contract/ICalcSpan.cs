/*
 * Collects every computed output for one span: the wire points, currents, temperatures, statuses,
 * sags, sigm0, ground clearance, allowable values, barrier results and intermediate values.
 * SortNumber sets the span's order within a line.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

using SYVIRO.Calculate.Models;

namespace SYVIRO.Calculate.Contract
{
    public interface ICalcSpan
    {
        Guid ID { get; set; }

        int SortNumber { get; set; }

        IWirePoints PointsOfWire { get; set; }

        float Tpro { get; set; }
        float Imd { get; set; }
        float Imdd { get; set; }
        float ItoBarrier { get; set; }
        float ItoGround { get; set; }
        float TemperWireToGround { get; set; }
        float TemperWireToBarrier { get; set; }
        /// <summary>
        /// StatusGround and StatusBarrier are ints, the same type as ICalcBarrier.StatusBarrier.
        /// </summary>
        int StatusGround { get; set; }
        int StatusBarrier { get; set; }
        float Tj { get; set; }
        float Sigm0 { get; set; }
        float SagSmall { get; set; }
        float SagBig { get; set; }
        float SagMax { get; set; }
        float Tmd { get; set; }
        float PTmdd { get; set; }

        float HgroundMin { get; set; }

        /// <summary>
        /// A single Guid for the barrier selected as the minimum, held separately from the Barriers
        /// collection below.
        /// </summary>
        Guid BarrierMinID { get; set; }

        float AllowableVoltage { get; set; }

        float AllowableMaxVoltage { get; set; }

        float AllowableDistanceGround { get; set; }

        bool IsGoodCondition { get; set; }

        IEnumerable<ICalcBarrier> Barriers { get; set; }

        /// <summary>
        /// Промежуточные результаты
        /// </summary>
        /// <value>
        /// The inter results.
        /// </value>
        CalcIntermediate InterResults { get; set; }
    }
}
