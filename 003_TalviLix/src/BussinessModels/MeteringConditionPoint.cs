/*
 * Extends a metering condition with a list of building-span points, and PointH1 and PointH2 expose
 * the first and second entries. An instance can be built as a copy of a MeteringCondition. The
 * update contract is met by Update, which copies the editable fields from another instance, and by
 * IsChange, which compares against an older instance and uses a narrower set of fields when
 * importing.
 */
using System;
using System.Collections.Generic;
using SYVIRO.Models.Base;
using SYVIRO.Models.Enums;

namespace SYVIRO.Models.BussinessModels
{
    public class MeteringConditionPoint : MeteringCondition, IUpdatedEntity<MeteringConditionPoint>
    {
        /// <summary>
        /// Copies the base fields, including the Span and TypeAirPolution references, and starts
        /// Points empty.
        /// </summary>
        public MeteringConditionPoint(MeteringCondition meterCond)
        {
            this.AirTemperature = meterCond.AirTemperature;
            this.DateMetering = meterCond.DateMetering;
            this.Id = meterCond.Id;
            this.SpanId = meterCond.SpanId;
            this.Span = meterCond.Span;
            this.WindDirection = meterCond.WindDirection;
            this.WindSpeed = meterCond.WindSpeed;
            this.WireTemperature = meterCond.WireTemperature;
            this.Using = meterCond.Using;
            this.TypeAirPolutionId = meterCond.TypeAirPolutionId;
            this.TypeAirPolution = meterCond.TypeAirPolution;
            this.Curent = meterCond.Curent;
            this.TensionWire = meterCond.TensionWire;
            this.LocalOverheating = meterCond.LocalOverheating;
            Points = new List<PointBuildingSpan>();
        }

        /// <summary>
        /// Leaves Points null, so Points must be assigned before PointH1 or PointH2 is read.
        /// </summary>
        public MeteringConditionPoint()
        {
        }

        public List<PointBuildingSpan> Points { get; set; }

        /// <summary>
        /// Copies scalar fields and foreign keys only; the Span and TypeAirPolution references and
        /// Points keep their current values.
        /// </summary>
        public void Update(MeteringConditionPoint entity, bool isImport = false)
        {
            Id = entity.Id;
            DateMetering = entity.DateMetering;
            Curent = entity.Curent;
            WireTemperature = entity.WireTemperature;
            AirTemperature = entity.AirTemperature;
            WindDirection = entity.WindDirection;
            WindSpeed = entity.WindSpeed;
            SpanId = entity.SpanId;
            Using = entity.Using;
            TensionWire = entity.TensionWire;
            TypeAirPolutionId = entity.TypeAirPolutionId;
            LocalOverheating = entity.LocalOverheating;
        }

        /// <summary>
        /// With isImport true, only the date, current, temperatures, wind, local overheating and
        /// pollution type are compared; otherwise Using and TensionWire also count. Id and SpanId
        /// are never compared.
        /// </summary>
        public bool IsChange(MeteringConditionPoint oldEntity, bool isImport = false)
        {
            bool changed = DateMetering != oldEntity.DateMetering || Curent != oldEntity.Curent || WireTemperature != oldEntity.WireTemperature || AirTemperature != oldEntity.AirTemperature ||
                WindDirection != oldEntity.WindDirection || WindSpeed != oldEntity.WindSpeed || LocalOverheating != oldEntity.LocalOverheating || TypeAirPolutionId != oldEntity.TypeAirPolutionId;
            if (isImport) return changed;
            return changed || Using != oldEntity.Using || TensionWire != oldEntity.TensionWire || WireTemperature != oldEntity.WireTemperature;
        }
        /// <summary>
        /// Null when the list has fewer than one entry, or fewer than two entries for PointH2.
        /// </summary>
        public PointBuildingSpan PointH1 => Points.Count > 0 ? Points[0] : null;

        public PointBuildingSpan PointH2 => Points.Count > 1 ? Points[1] : null;
    }
}
