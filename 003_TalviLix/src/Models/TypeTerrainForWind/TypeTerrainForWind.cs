using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using SYVIRO.Models.Base;

namespace SYVIRO.Models
{
    /// <summary>
    /// Тип местности ВЛ для рассчетов от ветровой нагрузки
    /// </summary>
    public class TypeTerrainForWind : IReferenceWithSortNum<string>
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
        /// Идентификатор нормативного документа с допустимыми значениями расстояний
        /// </summary>
        public Guid AllowableDirectoryId { get; set; }

        /// <summary>
        /// Нормативный документ с допустимыми значениями расстояний
        /// </summary>
        public NormativeDocument AllowableDistanceDirectory { get; set; }

        /// <summary>
        /// Поправочные коэффициенты
        /// </summary>
        public virtual ICollection<CorrectionFactorWind> CorrectionFactorWinds { get; set; }

        /// <summary>
        /// Пролеты
        /// </summary>
        public virtual ICollection<Span> Spans { get; set; }

        /// <summary>
        /// Only the two collections are initialised; AllowableDistanceDirectory stays null until
        /// assigned or loaded. It is not virtual, unlike the collections, so lazy loading does not
        /// apply to it.
        /// </summary>
        public TypeTerrainForWind()
        {
            CorrectionFactorWinds = new HashSet<CorrectionFactorWind>();
            Spans = new HashSet<Span>();
        }
    }
}
