using System;

namespace SYVIRO.Models.Base
{
    /// <summary>
    /// Справочная информация для проекта
    /// (в данный момент используется только для загрузки справочников на клиент, там нужно свойство SortNumber для кастомной сортировки)
    /// </summary>
    public interface IReference<TName> : IDeleted, IIdEntity<Guid>
    {
        /// <summary>
        /// Name type is generic; names need not be strings.
        /// </summary>
        TName Name { get; set; }
    }
}
