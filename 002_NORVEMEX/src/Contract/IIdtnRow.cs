/*
 * Describes one terminal row: its name, position, group, count, temperature class, current, types,
 * span name and a BadSpan flag.
 */
using SYVIRO.Calculate.Enums;

namespace SYVIRO.Calculate.Contract
{
	public interface IIdtnRow
    {
        string Name { get; set; }

        /// <summary>
        /// Position is a byte, so values are limited to 0 through 255.
        /// </summary>
        byte Position { get; set; }

        int Group { get; set; }

        int Count { get; set; }

        ETemperatureTerminal Temperature { get; set; }

        /// <summary>
        /// Current is a double here, while the calculators and ICurrentLoad use float, so a
        /// conversion is needed between them.
        /// </summary>
        double Current { get; set; }

        ETypeTerminal Type { get; set; }

        ETypeTerminalCurrent TypeCurrent { get; set; }

        string SpanName { get; set; }

        bool BadSpan { get; set; }
    }
}
