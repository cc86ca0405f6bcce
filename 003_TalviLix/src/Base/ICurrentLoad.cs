using SYVIRO.Models.Enums;
using System;

namespace SYVIRO.Models.Base
{
    /// <summary>
    /// Токовая нагрузка
    /// </summary>
    public interface ICurrentLoad
    {
        /// <summary>
        /// Ток
        /// </summary>
        float Current { get; set; }

        /// <summary>
        /// Связка токовой нагрузки с терминальным оборудованием
        /// </summary>
        Guid TerminalEquipmentId { get; set; }
        /// <summary>
        /// Температура измерения
        /// </summary>
        ETemperatureTerminal Temperature { get; set;  }
        /// <summary>
        /// Время измерения
        /// </summary>
        ETimeTerminal Time { get; set; }
        /// <summary>
        /// Тип тока
        /// </summary>
        ETypeTerminalCurrent Type { get; set; }
    }
}
