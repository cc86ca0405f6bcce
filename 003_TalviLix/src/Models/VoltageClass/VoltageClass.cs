using System;
using System.Collections.Generic;
using SYVIRO.Models.Base;

namespace SYVIRO.Models
{
    /// <summary>
    /// Класс напряжения
    /// </summary>
    public class VoltageClass : IReference<float>
    {
        /// <summary>
        /// Идентификатор класса напряжения
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Название класса напряжения
        /// </summary>
        public float Name { get; set; }

        /// <summary>
        /// Признак того, является ли запись удаленной
        /// </summary>
        public bool IsDel { get; set; }

        /// <summary>
        /// Допутимые расстояния до препятствий
        /// </summary>
        public virtual ICollection<AllowableDistanceBarrier> AllowableDistanceBarriers { get; set; }

        /// <summary>
        /// Допутимые расстояния до заземлений
        /// </summary>
        public virtual ICollection<AllowableDistanceGround> AllowableDistanceGrounds { get; set; }

        /// <summary>
        /// Терминальное оборудование определенного класса напряжения
        /// </summary>
        public virtual ICollection<TerminalEquipment> TerminalEquipments { get; set; }

        /// <summary>
        /// Линии выбранного класса напряжения
        /// </summary>
        public virtual ICollection<Line> Lines { get; set; }

        /// <summary>
        /// Unlike the other references, the name here is a float, matching IReference&lt;float&gt;.
        /// All four sets start empty, never null, and HashSet keeps the same instance from being
        /// added twice.
        /// </summary>
        public VoltageClass()
        {
            AllowableDistanceBarriers = new HashSet<AllowableDistanceBarrier>();
            AllowableDistanceGrounds = new HashSet<AllowableDistanceGround>();
            TerminalEquipments = new HashSet<TerminalEquipment>();
            Lines = new HashSet<Line>();
        }
    }
}
