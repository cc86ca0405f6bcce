/*
 * Plain input record for a line: its name, its two end points with their connection types, its
 * voltage class, and its terminal equipment and spans.
 */
using System.Collections.Generic;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;

namespace SYVIRO.Calculate.ContractModel
{
    public class LineContract : ILine
    { 
        public string Name { get; set; }

        public string From { get; set; }
        public string To { get; set; }

        public ETypeConnection FromConnectionType { get; set; }
        public ETypeConnection ToConnectionType { get; set; }

        public string VoltageClassName { get; set; }
        /// <summary>
        /// No constructor creates these collections, so they stay null until a caller assigns them.
        /// </summary>
        public ICollection<ITerminalEquipment> Terminals { get; set; }
        public ICollection<ISpan> Spans { get; set; }
    }
}
