/*
 * Holds one measurement for a span: current, conductor and air temperatures, wind, wire tension
 * and air pollution type, plus the measured points of crossing objects. Update copies every scalar
 * value and foreign key from another instance. IsChange compares against a stored copy in two
 * tiers. The first tier holds the fields that count on import. The second tier, covering conductor
 * temperature, tension and the Using flag, is checked only for non-import edits. Add and delete
 * are always allowed.
 */
using System;
using System.Collections.Generic;
using SYVIRO.Models.Base;

namespace SYVIRO.Models
{
    /// <summary>
    /// Измеренные условия
    /// </summary>
    public class MeteringCondition : IIdEntity<Guid>, ISpanDependency, IUpdatedEntity<MeteringCondition>
    {
        /// <summary>
        /// Идентификатор измерения
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Дата измерения
        /// </summary>
        public DateTime DateMetering { get; set; }

        /// <summary>
        /// Ток
        /// </summary>
        public float Curent { get; set; }

        /// <summary>
        /// Температура провода
        /// </summary>
        public float WireTemperature { get; set; }

        /// <summary>
        /// Температура воздуха
        /// </summary>
        public float AirTemperature { get; set; }

        /// <summary>
        /// Скорость ветра
        /// </summary>
        public float WindSpeed { get; set; }

        /// <summary>
        /// Направление ветра
        /// </summary>
        public float WindDirection { get; set; }

        /// <summary>
        /// На расчетах использется
        /// </summary>
        public bool Using { get; set; }

        /// <summary>
        /// Идентификатор пролета
        /// </summary>
        public Guid SpanId { get; set; }

        /// <summary>
        /// Натяжение провода
        /// </summary>
        public float TensionWire { get; set; }

        /// <summary>
        /// Пролет
        /// </summary>
        public virtual Span Span { get; set; }

        /// <summary>
        /// Идентификатор типа загрязнения атмосферного воздуха
        /// </summary>
        public Guid TypeAirPolutionId { get; set; }

        /// <summary>
        /// Тип загрязнения атмосферного воздуха
        /// </summary>
        public virtual TypeAirPolution TypeAirPolution { get; set; }

        /// <summary>
        /// Точки объектов пересечения пролета
        /// </summary>
        public virtual ICollection<PointBuildingSpan> PointBuildingSpans { get; set; }

        /// <summary>
        /// Локальный нагрев
        /// </summary>
        public float? LocalOverheating { get; set; }

        public MeteringCondition()
        {
            // PointBuildingSpans starts as an empty set, so the collection is never null on a new
            // instance.
            PointBuildingSpans = new HashSet<PointBuildingSpan>();
        }

        /// <summary>
        /// Copies scalars and foreign keys, including Id. The Span, TypeAirPolution and
        /// PointBuildingSpans navigations are not touched, and isImport has no effect here.
        /// </summary>
        public virtual void Update(MeteringCondition entity, bool isImport = false)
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

        public bool IsApplyDelete()
        {
            return true;
        }

        public bool IsApplyAdd()
        {
            return true;
        }

        /// <summary>
        /// Floats are compared exactly, so any difference counts as a change; for LocalOverheating,
        /// null against null is equal while null against a value differs. Example: with isImport
        /// true and only WireTemperature changed from 20 to 25, the first test is false and the
        /// method returns false.
        /// </summary>
        public bool IsChange(MeteringCondition oldEntity, bool isImport = false)
        {
            var isCh = DateMetering != oldEntity.DateMetering ||
                Curent != oldEntity.Curent ||
                AirTemperature != oldEntity.AirTemperature ||
                WindDirection != oldEntity.WindDirection ||
                WindSpeed != oldEntity.WindSpeed ||
                LocalOverheating != oldEntity.LocalOverheating ||
                TypeAirPolutionId != oldEntity.TypeAirPolutionId;

            // On import, or once a change is found, the result is final; the second group of
            // fields is only reached for non-import edits with no first-tier change.
            if (isCh || isImport)
            {
                return isCh;
            }

            return WireTemperature != oldEntity.WireTemperature ||
                TensionWire != oldEntity.TensionWire ||
                Using != oldEntity.Using;
        }
    }
}
