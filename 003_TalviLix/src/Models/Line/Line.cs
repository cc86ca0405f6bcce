using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SYVIRO.Models.Base;
using SYVIRO.Models.Enums;
using GlobalLibrary;

namespace SYVIRO.Models
{
    /// <summary>
    /// Линия электропередачи
    /// </summary>
    public class Line : IIdEntity<Guid>, IUpdatedEntity<Line>
    {
        /// <summary>
        /// Идентификатор линии
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Номер, по-порядку для упорядоченного вывода объектов
        /// </summary>
        public int SortNumber { get; set; }

        /// <summary>
        /// Начальная точка
        /// </summary>
        public string NameFrom { get; set; }

        /// <summary>
        /// Конечная точка
        /// </summary>
        public string NameTo { get; set; }

        /// <summary>
        /// Уникальный ключ воздушной линии объектов региональных национальных диспетчерских и сетевых организаций
        /// </summary>
        public string UniqueLineID { get; set; }

        /// <summary>
        /// Состояние уникального ключа для воздушной линии
        /// </summary>
        public EStateUniqueLineId StateLineID { get; set; }

        /// <summary>
        /// Тип связи оборудования воздушных линий
        /// </summary>
        public ETypeLineEqConnection TypeEquipmentConnection { get; set; }

        /// <summary>
        /// Название линии
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Идентификатор класса напряжения
        /// </summary>
        public Guid VoltageClassId { get; set; }

        /// <summary>
        /// Класс напряжения
        /// </summary>
        public virtual VoltageClass VoltageClass { get; set; }

        /// <summary>
        /// Множество подключений к линии терминального оборудования
        /// </summary>
        public virtual ICollection<ElementTerminalEquipment> ElementTerminalEquipments { get; set; }

        /// <summary>
        /// Множество пролетов воздушной линии
        /// </summary>
        public virtual ICollection<Span> Spans { get; set; }

        /// <summary>
        /// Работы на линии
        /// </summary>
        public virtual ICollection<DcLine> Dcs { get; set; }

        /// <summary>
        /// The collections start empty rather than null, so IsChange can read Dcs.Count on a new
        /// line.
        /// </summary>
        public Line()
        {
            ElementTerminalEquipments = new HashSet<ElementTerminalEquipment>();
            Spans = new HashSet<Span>();
            Dcs = new HashSet<DcLine>();
        }

        public void Update(Line entity, bool isImport = false)
        {
            Id = entity.Id;
            Name = entity.Name;
            UniqueLineID = entity.UniqueLineID;
            VoltageClassId = entity.VoltageClassId;
            StateLineID = entity.StateLineID;

            // An import copies only the identifying fields. NameFrom, NameTo,
            // TypeEquipmentConnection and SortNumber keep their current values.
            if (!isImport)
            {
                NameFrom = entity.NameFrom;
                NameTo = entity.NameTo;
                TypeEquipmentConnection = entity.TypeEquipmentConnection;
                SortNumber = entity.SortNumber;
            }
        }


        /// <summary>
        /// Deletion is always allowed.
        /// </summary>
        public bool IsApplyDelete()
        {
            return true;
        }

        /// <summary>
        /// Adding is always allowed.
        /// </summary>
        public bool IsApplyAdd()
        {
            return true;
        }

        public bool IsChange(Line oldEntity, bool isImport = false)
        {
            var isCh = Name != oldEntity.Name ||
                UniqueLineID != oldEntity.UniqueLineID ||
                StateLineID != oldEntity.StateLineID ||
                Name != oldEntity.Name ||
                VoltageClassId != oldEntity.VoltageClassId||
                NameFrom != oldEntity.NameFrom ||
                NameTo != oldEntity.NameTo ||
            SortNumber != oldEntity.SortNumber ;

            // TypeEquipmentConnection counts as a change only when isImport is true.
            if (isImport)
            {
                isCh = isCh || TypeEquipmentConnection != oldEntity.TypeEquipmentConnection;
            }


            // If the work counts differ, the line has changed without checking any items. This
            // also skips the sorting below.
            if (Dcs.Count != oldEntity.Dcs.Count)
            {
                isCh = true;
            }

            if (isCh)
            {
                return isCh;
            }


            // Both collections are replaced with lists sorted by DcID, so this call also changes
            // the Dcs of both this line and oldEntity. Pairs are lined up by DcID before the
            // comparison.
            Dcs = Dcs.OrderBy(x=>x.DcID).ToList();
            oldEntity.Dcs = oldEntity.Dcs.OrderBy(x => x.DcID).ToList();
            isCh = !IEnumerableExtension.IsEqualEntityCollection(Dcs,
                oldEntity.Dcs, x => x.DcID,
                x => x.LineId, x => x.SortNumber);

            return isCh;
        }

        public string GetNameLine()
        {
            if (!string.IsNullOrEmpty(Name))
            {
                return Name;
            }

            // Used when Name is null or empty. For example, NameFrom "A" and NameTo "B" give "A -
            // B", and a null NameTo gives "A - ".
            return NameFrom + " - " + NameTo;
        }
    }
}
