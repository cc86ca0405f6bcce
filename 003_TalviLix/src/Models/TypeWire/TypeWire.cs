using System;
using System.Collections.Generic;
using SYVIRO.Models.Base;

namespace SYVIRO.Models
{
    /// <summary>
    /// Тип провода
    /// </summary>
    public class TypeWire : IReference<string>
    {
        /// <summary>
        /// Идентификатор типа провода
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Бренд
        /// </summary>
        public string Brand { get; set; }

        /// <summary>
        /// Имя типа провода
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Признак того, является ли запись удаленной
        /// </summary>
        public bool IsDel { get; set; }

        /// <summary>
        /// Провод
        /// </summary>
        public virtual ICollection<Wire> Wires { get; set; }

        /// <summary>
        /// The wire set starts empty, never null; HashSet keeps the same instance from being added
        /// twice.
        /// </summary>
        public TypeWire()
        {
            Wires = new HashSet<Wire>();
        }
    }
}
