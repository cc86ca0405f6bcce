/*
 * Describes one current load attached to a terminal equipment Guid, classed by temperature, time
 * and current type through enums.
 */
using System;

using SYVIRO.Calculate.Enums;

namespace SYVIRO.Calculate.Contract
{
	public interface ICurrentLoad
    {
        float TheCurrent { get; set; }

        Guid TerminalEquipmentId { get; set; }

        ETemperatureTerminal Temperature { get; set; }

        ETimeTerminal Time { get; set; }

        ETypeTerminalCurrent Type { get; set; }
    }
}
