using System;
using System.Collections.Generic;
using SYVIRO.Models.Base;

namespace SYVIRO.Models
{
    /// <summary>
    /// Тип загрязнения атмосферного воздуха
    /// </summary>
    public class TypeAirPolution : IReferenceWithSortNum<string>
    {
        /// <summary>
        /// Идентификатор типа загрязнения атмосферного воздуха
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
        /// Измерения
        /// </summary>
        public virtual ICollection<MeteringCondition> MeteringConditions { get; set; }

        /// <summary>
        /// The measurement set starts empty, never null. HashSet uses MeteringCondition's default
        /// equality, so the same instance is not added twice.
        /// </summary>
        public TypeAirPolution()
        {
            MeteringConditions = new HashSet<MeteringCondition>();
        }
    }
}
