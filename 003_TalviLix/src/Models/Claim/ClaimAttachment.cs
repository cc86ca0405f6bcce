using SYVIRO.Models.Base;
using System;
using System.Collections.Generic;

namespace SYVIRO.Models
{
    /// <summary>
    /// Вложения для заявки
    /// </summary>
    public class ClaimAttachment : IIdEntity<Guid>
    {
        /// <summary>
        /// Id
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Наименование документа
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Документ (содержание)
        /// </summary>
        public byte[] Content { get; set; }

        /// <summary>
        /// Тип документа
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Связь вложения с заявкой
        /// </summary>
        public ICollection<ClaimClaimAttachment> Claims { get; set; }
    }
}
