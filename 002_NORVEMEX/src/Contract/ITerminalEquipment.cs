/*
 * Describes a terminal device on a line: its type, count, position, group, current, heating
 * limits, wire and current load profiles.
 */
using SYVIRO.Calculate.Enums;
using System.Collections.Generic;
using System.ComponentModel;

namespace SYVIRO.Calculate.Contract
{
    public interface ITerminalEquipment
    {
        /// <summary>
        /// DefaultValue only informs designers and serializers, so it does not make IsWork true
        /// when an object is created.
        /// </summary>
        [DefaultValue(true)]
        bool IsWork { get; set; }
        int Count { get; set; }
        string Name { get; set; }
        byte Position { get; set; }
        int Group { get; set; }
        float? Current { get; set; }
        float EmergencyHeatingTemperature { get; set; }
        float PermissibleHeatingTemperature { get; set; }

        IWire Wire { get; set; }
        ETypeTerminal TypeTerminal { get; set; }
        IEnumerable<ICurrentLoad> CurrentLoadLong { get; set; }
        IEnumerable<ICurrentLoad> CurrentLoadMaximum { get; set; }
    }
}
