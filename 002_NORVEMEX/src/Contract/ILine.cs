/*
 * Describes a power line: named endpoints with connection types, a voltage class name, terminal
 * equipment and spans.
 */
using SYVIRO.Calculate.Enums;
using System.Collections.Generic;

namespace SYVIRO.Calculate.Contract
{
    /// <summary>
    /// Класс для хранения данных о линии
    /// </summary>
    public interface ILine
    {
        string Name { get; set; }
        string From { get; set; }
        string To { get; set; }
        ETypeConnection FromConnectionType { get; set; }
        ETypeConnection ToConnectionType { get; set; }

        string VoltageClassName { get; set; }

        /// <summary>
        /// Settable, so callers may swap the whole collection, not only its items.
        /// </summary>
        ICollection<ITerminalEquipment> Terminals { get; set; }
        ICollection<ISpan> Spans { get; set; }
    }
}
