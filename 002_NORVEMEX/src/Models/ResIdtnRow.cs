/*
 * One output row per terminal entry, implementing IIdtnRow: name, count, position, group,
 * temperature and current kinds, current, span name and a BadSpan flag.
 */
using System;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;

namespace SYVIRO.Calculate.Models
{
    public class ResIdtnRow : IIdtnRow
    { 
        public string Name { get; set; }
        public int Count { get; set; }
        public byte Position { get; set; }
        public int Group { get; set; }
        public ETemperatureTerminal Temperature { get; set; }
        /// <summary>
        /// A non-nullable double here, whereas TerminalEquipmentContract.Current is a nullable
        /// float.
        /// </summary>
        public double Current { get; set; }
        public ETypeTerminal Type { get; set; }
        public ETypeTerminalCurrent TypeCurrent { get; set; }
        public string SpanName { get; set; }
        public bool BadSpan { get; set; }
    }
}
