using SYVIRO.Models.Base;
using SYVIRO.Models.Enums;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;

namespace SYVIRO.Models
{
    /// <summary>
    /// Элемент вывода
    /// </summary>
    public class ElementTerminalEquipment : ILineEquipment, IIdEntity<Guid>
    {
        /// <summary>
        /// Id
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Позиция
        /// </summary>
        public EPositionTerminal Position { get; set; }
        /// <summary>
        /// Группа
        /// </summary>
        public int Group { get; set; }
        /// <summary>
        /// Количество однотипных выводов
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// Название
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Код присоединения в АРМ ШНУ
        /// </summary>
        public string CodeWorkplace { get; set; }
        /// <summary>
        /// Работа
        /// </summary>
        [DefaultValue(true)]
        public bool IsWork { get; set; }
        /// <summary>
        /// Required line, while the TerminalEquipmentId and WireId links are optional.
        /// </summary>
        public Guid LineId { get; set; }
        /// <summary>
        /// Ссылка на линию
        /// </summary>
        public virtual Line Line { get; set; }
        public Guid TypeTerminalEquipmentId { get; set; }
        /// <summary>
        /// Ссылка на тип линии
        /// </summary>
        public virtual TypeTerminalEquipment TypeTerminalEquipment { get; set; }
        /// <summary>
        /// Ссылка на вывод
        /// </summary>
        public Guid? TerminalEquipmentId { get; set; }
        /// <summary>
        /// Ссылка на вывод
        /// </summary>
        public virtual TerminalEquipment TerminalEquipment { get; set; }
        /// <summary>
        /// Ссылка на провод
        /// </summary>
        public Guid? WireId { get; set; }
        /// <summary>
        /// Ссылка на провод
        /// </summary>
        public virtual Wire Wire { get; set; }

        /// <summary>
        /// isImport is not read. Group, CodeWorkplace, IsWork, LineId and TypeTerminalEquipmentId
        /// are not compared, so a change to only those fields is not reported.
        /// </summary>
        public bool IsChange(ElementTerminalEquipment oldEntity, bool isImport)
        {
            return Name != oldEntity.Name || TerminalEquipmentId != oldEntity.TerminalEquipmentId ||
                WireId != oldEntity.WireId || Position != oldEntity.Position || Count != oldEntity.Count;
        }
    }
}
