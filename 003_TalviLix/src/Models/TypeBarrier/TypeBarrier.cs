using System;
using System.Collections.Generic;
using SYVIRO.Models.Base;

namespace SYVIRO.Models
{
    /// <summary>
    /// Вид препятсвия
    /// </summary>
    public class TypeBarrier : IReferenceWithSortNum<string>
    {
        /// <summary>
        /// Идентификатор вида препятствия
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Название
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Порядковый номер
        /// </summary>
        public int? SortNumber { get; set; }

        /// <summary>
        /// Признак того, является ли запись удаленной
        /// </summary>
        public bool IsDel { get; set; }

        /// <summary>
        /// Допустимые рассотояния до препятствий
        /// </summary>
        public virtual ICollection<AllowableDistanceBarrier> AllowableDistanceBarriers { get; set; }

        /// <summary>
        /// Препятствия
        /// </summary>
        public virtual ICollection<Barrier> Barriers { get; set; }

        /// <summary>
        /// Both sets start empty, never null, so distances and barriers can be added without a null
        /// check. HashSet keeps the same instance from being added twice to either set.
        /// </summary>
        public TypeBarrier()
        {
            AllowableDistanceBarriers = new HashSet<AllowableDistanceBarrier>();
            Barriers = new HashSet<Barrier>();
        }
    }
}
