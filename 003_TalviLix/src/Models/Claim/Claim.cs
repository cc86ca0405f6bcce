using GlobalLibrary;
using SYVIRO.Models.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace SYVIRO.Models
{
    /// <summary>
    /// Заявка
    /// </summary>
    public class Claim : IIdEntity<Guid>, IUpdatedEntity<Claim>
    {
        /// <summary>
        /// Id
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Номер заявки
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public int Num { get; set; }
        /// <summary>
        /// Дата открытия
        /// </summary>
        public DateTime DateOpen { get; set; }
        /// <summary>
        /// Дата закрытия
        /// </summary>
        public DateTime? DateClose { get; set; }
        /// <summary>
        /// Id пользователя
        /// </summary>
        [ForeignKey("User")]
        public Guid UserId { get; set; }
        /// <summary>
        /// Id категории заявки
        /// </summary>
        public Guid ClaimCategoryId { get; set; }
        /// <summary>
        /// Id статуса заявки
        /// </summary>
        public Guid ClaimStatusId { get; set; }
        /// <summary>
        /// ID ДЦ
        /// </summary>
        public Guid DcId { get; set; }
        /// <summary>
        /// Название заявки
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Суть заявки
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// Дата последнего изменения
        /// </summary>
        public DateTime DateChange { get; set; }
        
        /// <summary>
        /// Категория заявки
        /// </summary>
        public ClaimCategory ClaimCategory { get; set; }
        /// <summary>
        /// Состояние заявки
        /// </summary>
        public ClaimStatus ClaimStatus { get; set; }
        /// <summary>
        /// Пользователь
        /// </summary>
        public ApplicationUser User { get; set; }
        /// <summary>
        /// ДЦ
        /// </summary>
        public Dc Dc { get; set; }
        /// <summary>
        /// Вложения
        /// </summary>
        public ICollection<ClaimClaimAttachment> Attachments { get; set; }
        /// <summary>
        /// Комментарии
        /// </summary>
        public ICollection<ClaimCommentary> Commentaries  { get; set; }
        
        /// <summary>
        /// Обновить
        /// </summary>
        public void Update(Claim claim, bool isImport = false)
        {
        }

        /// <summary>
        /// Допустимо ли удаление - проверка зависимостей
        /// </summary>
        public bool IsApplyDelete()
        {
            // Deletion is never refused here, even when attachments or commentaries exist.
            return true;
        }

        /// <summary>
        /// Допустимо ли добавление - проверка корректности данных
        /// </summary>
        public bool IsApplyAdd()
        {
            // No data check is made; every claim is accepted for adding.
            return true;
        }

        /// <summary>
        /// Есть ли изменения с предыдущим
        /// </summary>
        public bool IsChange(Claim oldClaim, bool isImport = false)
        {
            // Always true, so any compared claim counts as modified, on import or not.
            return true;
        }
    }
}
