using System;
using System.Collections.Generic;
using SYVIRO.Models.Base;

namespace SYVIRO.Models
{
    /// <summary>
    /// Терминальное оборудование
    /// </summary>
    public class TerminalEquipment : IIdEntity<Guid>, IUpdatedEntity<TerminalEquipment>
    {
        /// <summary>
        /// Идентификатор терминального оборудования
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Описание терминального оборудования
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Название терминального оборудования
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Ток в (А)
        /// </summary>
        public int A { get; set; }

        /// <summary>
        /// Идентификатор класса напряжения
        /// </summary>
        public Guid VoltageClassId { get; set; }

        /// <summary>
        /// Класс напряжения терминалов
        /// </summary>
        public virtual VoltageClass VoltageClass { get; set; }

        /// <summary>
        /// Идентификатор типа терминального оборудования
        /// </summary>
        public Guid TypeTerminalEquipmentId { get; set; }

        /// <summary>
        /// Тип терминального оборудования
        /// </summary>
        public virtual TypeTerminalEquipment TypeTerminalEquipment { get; set; }

        /// <summary>
        /// Коллекция токов, которые были измерены на данном терминальном оборудовании
        /// </summary>
        public virtual ICollection<CurrentLoad> CurrentLoads { get; set; }

        /// <summary>
        /// Множество подключений к линии терминального оборудования
        /// </summary>
        public virtual ICollection<ElementTerminalEquipment> ElementTerminalEquipments { get; set; }

        /// <summary>
        /// Collections start empty so IsApplyDelete can read CurrentLoads.Count on a new object
        /// without a null check.
        /// </summary>
        public TerminalEquipment()
        {
            CurrentLoads = new HashSet<CurrentLoad>();
            ElementTerminalEquipments = new HashSet<ElementTerminalEquipment>();
        }

        /// <summary>
        /// Copies the id, name, current, voltage class id and type id. On import Description keeps
        /// its current value, matching IsChange, which also ignores Description on import.
        /// Navigation properties and collections are not copied.
        /// </summary>
        public void Update(TerminalEquipment entity, bool isImport = false)
        {
            Id = entity.Id;
            Name = entity.Name;
            A = entity.A;
            VoltageClassId = entity.VoltageClassId;
            TypeTerminalEquipmentId = entity.TypeTerminalEquipmentId;

            if (!isImport)
            {
                Description = entity.Description;
            }
        }

        /// <summary>
        /// Removal is allowed only while CurrentLoads holds no measured currents.
        /// </summary>
        public bool IsApplyDelete()
        {
            return CurrentLoads.Count == 0;
        }

        public bool IsApplyAdd()
        {
            return true;
        }

        /// <summary>
        /// Outside import, a difference in Description alone also counts as a change. On import, a
        /// difference only in the letter case of Name is not a change: "Line a" against "LINE A"
        /// with everything else equal gives false. Upper-casing follows the current culture's
        /// rules.
        /// </summary>
        public bool IsChange(TerminalEquipment oldEntity, bool isImport = false)
        {
            var isCh = oldEntity.Name != Name ||
                oldEntity.VoltageClassId != VoltageClassId ||
                oldEntity.A != A ||
                oldEntity.TypeTerminalEquipmentId != TypeTerminalEquipmentId;

            if (isCh|| isImport)
            {
                if (isImport)
                {
                    isCh = isCh && (oldEntity.VoltageClassId != VoltageClassId || oldEntity.A != A ||
                        oldEntity.TypeTerminalEquipmentId != TypeTerminalEquipmentId || oldEntity.Name.ToUpper() != Name.ToUpper());
                }

                return isCh;
            }

            return isCh || oldEntity.Description != Description;
        }
    }
}
