/*
 * A profile point of a span at a given distance and height, which can carry barriers. Its Type is
 * not mapped to storage, so Update does not copy it and IsChange does not compare it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;
using SYVIRO.Models.Base;

namespace SYVIRO.Models
{
    /// <summary>
    /// Профиль пролета
    /// </summary>
    public class Relief : IIdEntity<Guid>, IRelief, ISpanDependency, IUpdatedEntity<Relief>
    {
        /// <summary>
        /// Идентификатор точки профиля пролета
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
        /// Индификатор пролета
        /// </summary>
        public Guid SpanId { get; set; }

        /// <summary>
        /// Navigation to the owning span, matched by SpanId.
        /// </summary>
        public virtual Span Span { get; set; }

        /// <summary>
        /// Тип точки рельефа
        /// </summary>
        [NotMapped]
        public ETypeRelief Type { get; set; }

        /// <summary>
        /// препядствия
        /// </summary>
        public virtual ICollection<Barrier> Barriers { get; set; }

        public Relief()
        {
            Barriers = new HashSet<Barrier>();
        }

        /// <summary>
        /// Copies Id, coordinates and SpanId; Barriers and Type keep their current values.
        /// </summary>
        public void Update(Relief entity, bool isImport = false)
        {
            Id = entity.Id;
            Distance = entity.Distance;
            Height = entity.Height;
            SpanId = entity.SpanId;
        }

        public bool IsApplyDelete()
        {
            // Deletion is allowed only while the Barriers collection is empty; for example, one
            // linked barrier gives Count 1 and returns false.
            return Barriers.Count == 0;
        }

        public bool IsApplyAdd()
        {
            return true;
        }

        public bool IsChange(Relief oldEntity, bool isImport = false)
        {
            // Only Distance and Height decide a change, so a different SpanId alone is not
            // reported.
            return oldEntity.Distance != Distance ||
                oldEntity.Height != Height;
        }
    }
}
