using SYVIRO.Models.Base;
using System;
using System.Collections.Generic;

namespace SYVIRO.Models
{
    /// <summary>
    /// Категория заявки
    /// </summary>
    public class ClaimCategory
    {
        /// <summary>
        /// Id
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Наименование
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Сортировка
        /// </summary>
        public int SortOrder { get; set; }

        /// <summary>
        /// Заявки
        /// </summary>
        public ICollection<Claim> Claims { get; set; }
    }
}
