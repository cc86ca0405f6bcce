using System;
using System.Collections.Generic;
using SYVIRO.Models.Base;

namespace SYVIRO.Models
{
    /// <summary>
    /// Тип терминального оборудования
    /// </summary>
    public class TypeTerminalEquipment : IReference<string>
    {
        /// <summary>
        /// Идентификатор типа терминального оборудования
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Название типа терминального оборудования
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Признак того, является ли запись удаленной
        /// </summary>
        public bool IsDel { get; set; }

        /// <summary>
        /// Коллекция терминальных оборудования с укваным типом
        /// </summary>
        public virtual ICollection<TerminalEquipment> TerminalEquipments { get; set; }

        /// <summary>
        /// Множество подключений к линии терминального оборудования
        /// </summary>
        public virtual ICollection<ElementTerminalEquipment> ElementTerminalEquipments { get; set; }

        /// <summary>
        /// Both sets start empty, never null, so equipment and connections can be added without a
        /// null check. HashSet keeps the same instance from being added twice to either set.
        /// </summary>
        public TypeTerminalEquipment()
        {
            TerminalEquipments = new HashSet<TerminalEquipment>();
            ElementTerminalEquipments = new HashSet<ElementTerminalEquipment>();
        }
    }
}
