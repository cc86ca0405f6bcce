using SYVIRO.Models.Base;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace SYVIRO.Models
{
    /// <summary>
    /// Коментарии по заявке
    /// </summary>
    public class ClaimCommentary : IIdEntity<Guid>, IUpdatedEntity<Claim>
    {
        /// <summary>
        /// Идентификатор коментариев по заявке
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Идентификатор заявки
        /// </summary>
        public Guid ClaimId { get; set; }
        /// <summary>
        /// Идентификатор пользователя
        /// </summary>
        [ForeignKey("User")]
        public Guid UserId { get; set; }

        /// <summary>
        /// Дата
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Содержание
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Заявка
        /// </summary>
        public Claim Claim { get; set; }
        /// <summary>
        /// Пользователь
        /// </summary>
        public ApplicationUser User { get; set; }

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
            // Deletion is never refused.
            return true;
        }

        /// <summary>
        /// Допустимо ли добавление - проверка корректности данных
        /// </summary>
        public bool IsApplyAdd()
        {
            // Every commentary is accepted for adding.
            return true;
        }

        /// <summary>
        /// Есть ли изменения с предыдущим
        /// </summary>
        public bool IsChange(Claim oldClaim, bool isImport = false)
        {
            // The parameter is a Claim because the class implements IUpdatedEntity<Claim>. It is
            // not read, and the result is always true.
            return true;
        }
    }
}
