using SYVIRO.Models.Enums;
using System.ComponentModel;

namespace SYVIRO.Models.Base
{
    /// <summary>
    /// Интерфейс для ЭО линии и ВЛ
    /// </summary>
    public interface ILineEquipment
    {
        /// <summary>
        /// Позиция на линии
        /// </summary>
        EPositionTerminal Position { get; set; }
        /// <summary>
        /// Группа для вывода
        /// </summary>
        int Group { get; set; }
        /// <summary>
        /// Количество оборудования на группу (сколько группа будет показываться в выводе)
        /// </summary>
        int Count { get; set; }
        /// <summary>
        /// Наименование
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Уникальный код рабочего места
        /// </summary>
        string CodeWorkplace { get; set; }

        /// <summary>
        /// На связи, включен ли элемент
        /// </summary>
        [DefaultValue(true)]
        bool IsWork { get; set; }
    }
}
