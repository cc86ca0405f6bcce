using SYVIRO.Models.Base;
using System;

namespace SYVIRO.Models
{
    /// <summary>
    /// Статус заявки
    /// </summary>
    public class ClaimStatus : IIdEntity<Guid>
    {
        #region Предопределённые статусы заявок
        /// <summary>
        /// Открыта
        /// </summary>
        public static readonly Guid ClaimStatusOpen = new Guid("d0684465-1a96-449d-ba14-28e42a4bf190");
        /// <summary>
        /// В работе
        /// </summary>
        public static readonly Guid ClaimStatusWork = new Guid("6073ea5d-a46d-40f0-ad0d-dfb281e54a5d");
        /// <summary>
        /// Выполнена
        /// </summary>
        public static readonly Guid ClaimStatusDone = new Guid("b5361bdd-9b80-4df3-b8c4-b63f6d437ba6");
        /// <summary>
        /// Закрыта
        /// </summary>
        public static readonly Guid ClaimStatusClosed = new Guid("6ebfa0e8-0346-42e5-bf33-c1a8cca8fcd8");
        #endregion

        /// <summary>
        /// Id
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Название статуса
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Сортировка
        /// </summary>
        public int SortOrder { get; set; }
    }
}
