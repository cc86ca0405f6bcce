/*
 * Plain implementation of ISpan with auto-properties and no validation. It carries the span's ID
 * and sort order, two supports with altitudes, heights and numbers, the wire, weather condition,
 * relief, barriers and norming settings. References and collections stay null unless set.
 */
using System;
using System.Collections.Generic;
using SYVIRO.Calculate.Enums;
using SYVIRO.Calculate.Contract;

namespace SYVIRO.Calculate.Models.ContractModels
{
	public class SpanCalcContract : ISpan
	{
		public Guid ID { get; set; }
		public int SortNumber { get; set; }
		/// <summary>
		/// Altitudes and support heights give DeltaHWire, and the higher altitude feeds Rc.
		/// </summary>
		public float Altitude1 { get; set; }
		public float Altitude2 { get; set; }
		/// <summary>
		/// SetupTemperatureWire divides the condition current by CountWire, so it must be positive.
		/// </summary>
		public int CountWire { get; set; }
		public float GeographicLatitude { get; set; }
		public float HeightSupport1 { get; set; }
		public float HeightSupport2 { get; set; }
		public float LengthSpan { get; set; }
		public string NumberSupport1 { get; set; }
		public string NumberSupport2 { get; set; }
		public float OrientationSpan { get; set; }
		public float AllowableDistanceGround { get; set; }
		public EDistanceCurrentNorming CurrentNorming { get; set; }
		public EDistanceTemperatureNorming TemperatureNorming { get; set; }
		public float? TemperatureNormingValue { get; set; }
		public float? SpanLengthNormingValue { get; set; }
		public string Phase { get; set; }
		public IWire Wire { get; set; }
		public IConditionPoints Condition { get; set; }
		public ICollection<IRelief> Reliefs { get; set; }
		public ICollection<IBarrier> Barriers { get; set; }
		public EIceRegion IndexAreaIce { get; set; }
		public EWindRegion IndexAreaDownWind { get; set; }
	}
}
