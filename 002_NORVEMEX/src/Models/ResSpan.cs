/*
 * Per-span calculation result implementing ICalcSpan. It holds the wire point geometry, sag
 * values, limit values, ground and barrier statuses, the list of barrier results and a tree of
 * intermediate values.
 */
using System;
using System.Collections.Generic;
using SYVIRO.Calculate.Contract;

namespace SYVIRO.Calculate.Models
{
    public class ResSpan : ICalcSpan
    { 
    public Guid ID { get; set; }
        public int SortNumber { get; set; }
        public Guid BarrierMinID { get; set; }
        public IWirePoints PointsOfWire { get; set; }
        public float Tpro { get; set; }
        public float Imd { get; set; }
        public float Imdd { get; set; }
        public float ItoGround { get; set; }
        public float ItoBarrier { get; set; }
        public float TemperWireToGround { get; set; }
        public float TemperWireToBarrier { get; set; }
        public int StatusGround { get; set; }
        public int StatusBarrier { get; set; }
        public float Tj { get; set; }
        public float Sigm0 { get; set; }
        public float SagSmall { get; set; }
        public float SagBig { get; set; }
        public float SagMax { get; set; }
        public float Tmd { get; set; }
        public float PTmdd { get; set; }
        public float HgroundMin { get; set; }
        public float AllowableVoltage { get; set; }
        public float AllowableMaxVoltage { get; set; }
        public float AllowableDistanceGround { get; set; }
        /// <summary>
        /// Not created in the constructor, so it stays null until assigned.
        /// </summary>
        public IEnumerable<ICalcBarrier> Barriers { get; set; }
        public CalcIntermediate InterResults { get; set; }
        public bool IsGoodCondition { get; set; }
        /// <summary>
        /// InterResults starts as an empty CalcIntermediate so intermediate values can be added
        /// without a null check. IsGoodCondition starts false, so a span counts as not good until
        /// the code sets it.
        /// </summary>
        public ResSpan()
        {
            InterResults = new CalcIntermediate();
            IsGoodCondition = false;
        }
    }
}
