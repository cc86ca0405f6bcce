/*
 * A measured point of an object crossing a span, given by distance, height and altitude and tied
 * to one MeteringCondition. Add and delete are always allowed.
 */
using System;
using SYVIRO.Calculate.Contract;
using SYVIRO.Models.Base;

namespace SYVIRO.Models
{
    /// <summary>
    /// Точка объекта пересечения пролета
    /// </summary>
    public class PointBuildingSpan : IPointMeasuring, IIdEntity<Guid>, IUpdatedEntity<PointBuildingSpan>
    {
        /// <summary>
        /// Идентификатор точки объекта
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Расстояние
        /// </summary>
        public float Distance { get; set; }

        /// <summary>
        /// Высота
        /// </summary>
        public float Height { get; set; }

        /// <summary>
        /// Высота над уровнем моря, м
        /// </summary>
        public float Altitude { get; set; }

        /// <summary>
        /// Идентификатор измерения
        /// </summary>
        public Guid MeteringConditionsId { get; set; }

        /// <summary>
        /// Измерения
        /// </summary>
        public virtual MeteringCondition MeteringCondition { get; set; }

        /// <summary>
        /// Copies only the three coordinates; Id and MeteringConditionsId keep their current
        /// values, and isImport is ignored.
        /// </summary>
        public void Update(PointBuildingSpan entity, bool isImport = false)
        {
            Distance = entity.Distance;
            Altitude = entity.Altitude;
            Height = entity.Height;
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
        /// True only when all three coordinates are exactly zero, as on a default-constructed
        /// point.
        /// </summary>
        public bool IsEmpty()
        {
            return Distance == 0 && Height == 0 && Altitude == 0;
        }

        /// <summary>
        /// Compares the same three coordinates that Update copies, using exact float equality;
        /// isImport does not affect the result.
        /// </summary>
        public bool IsChange(PointBuildingSpan oldEntity, bool isImport = false)
        {
            return Distance != oldEntity.Distance || 
                Height != oldEntity.Height || 
                Altitude != oldEntity.Altitude;
        }
    }
}
