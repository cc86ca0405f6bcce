using System;

namespace SYVIRO.Models
{
    /// <summary>
    /// Вложения для заявки
    /// </summary>
    public class ClaimClaimAttachment
    {
        /// <summary>
        /// Идентификатор заявки
        /// </summary>
        public Guid ClaimId { get; set; }

        /// <summary>
        /// Заявка
        /// </summary>
        public Claim Claim { get; set; }

        /// <summary>
        /// Идентификатор вложений для заявки
        /// </summary>
        public Guid ClaimAttachmentId { get; set; }

        /// <summary>
        /// Вложения для заявки
        /// </summary>
        public ClaimAttachment ClaimAttachment { get; set; }
    }
}
