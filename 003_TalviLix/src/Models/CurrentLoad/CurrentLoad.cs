using SYVIRO.Models.Base;
using SYVIRO.Models.Enums;
using System;

namespace SYVIRO.Models
{
    /// <summary>
    /// Нагрузка на вывод
    /// </summary>
    public class CurrentLoad : ICurrentLoad, IIdEntity<Guid>
    {
        /// <summary>
        /// Id
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Ток
        /// </summary>
        public float Current { get; set; }
        /// <summary>
        /// Температура
        /// </summary>
        public ETemperatureTerminal Temperature { get; set; }
        /// <summary>
        /// Длительность
        /// </summary>
        public ETimeTerminal Time { get; set; }
        /// <summary>
        /// Тип тока
        /// </summary>
        public ETypeTerminalCurrent Type { get; set; }
        /// <summary>
        /// Ссылка на вывод
        /// </summary>
        public Guid TerminalEquipmentId { get; set; }
        /// <summary>
        /// Ссылка на вывод
        /// </summary>
        public virtual TerminalEquipment TerminalEquipment { get; set; }
    }
}
