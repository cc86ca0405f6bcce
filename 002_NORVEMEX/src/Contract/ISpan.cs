/*
 * Holds the input for one span between two supports: geometry, site climate regions, clearance
 * norming choices, the wire, condition points, barriers and relief points.
 */
using SYVIRO.Calculate.Enums;
using System;
using System.Collections.Generic;

namespace SYVIRO.Calculate.Contract
{
    public interface ISpan
    {
        string NumberSupport1 { get; set; }
        string NumberSupport2 { get; set; }

        Guid ID { get; set; }
        /// <summary>
        /// Integer key for ordering spans, while ID stays the identity.
        /// </summary>
        int SortNumber { get; set; }
        string Phase { get; set; }
        int CountWire { get; set; }
        float LengthSpan { get; set; }
        float Altitude1 { get; set; }
        float Altitude2 { get; set; }
        float HeightSupport1 { get; set; }
        float HeightSupport2 { get; set; }
        float OrientationSpan { get; set; } //Азимут
        float GeographicLatitude { get; set; } // Географическая широта, град.с.ш
        EIceRegion IndexAreaIce { get; set; }
        EWindRegion IndexAreaDownWind { get; set; }
        float AllowableDistanceGround { get; set; }
        EDistanceCurrentNorming CurrentNorming { get; set; }
        EDistanceTemperatureNorming TemperatureNorming { get; set; }
        /// <summary>
        /// Nullable, so an absent value is null and stays distinct from 0.
        /// </summary>
        float? TemperatureNormingValue { get; set; }
        /// <summary>
        /// Likewise nullable, which keeps a missing span-length norm apart from a zero one.
        /// </summary>
        float? SpanLengthNormingValue { get; set; }


        IWire Wire { get; set; }
        IConditionPoints Condition { get; set; }
        ICollection<IBarrier> Barriers { get; set; }
        ICollection<IRelief> Reliefs { get; set; }
    }
}
