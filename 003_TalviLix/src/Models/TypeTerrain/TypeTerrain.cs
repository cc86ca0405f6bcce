using System;
using System.Collections.Generic;
using SYVIRO.Models.Base;

namespace SYVIRO.Models
{
    /// <summary>
    /// Тип местности ВЛ
    /// </summary>
    public class TypeTerrain : IReferenceWithSortNum<string>
    {
        /// <summary>
        /// Идентификатор типа местности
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
        /// Допустимые расстояния до заземлений
        /// </summary>
        public virtual ICollection<AllowableDistanceGround> AllowableDistanceGrounds { get; set; }

        /// <summary>
        /// Пролеты
        /// </summary>
        public virtual ICollection<Span> Spans { get; set; }

        /// <summary>
        /// Both sets start empty, never null, so ground distances and spans can be added without a
        /// null check. HashSet keeps the same instance from being added twice.
        /// </summary>
        public TypeTerrain()
        {
            AllowableDistanceGrounds = new HashSet<AllowableDistanceGround>();
            Spans = new HashSet<Span>();
        }
    }
}
