/*
 * Plain input record for one terminal-equipment entry: the count, wire, type, permissible and
 * emergency heating temperatures, long and maximum current loads, a name, a current, and its
 * position and group.
 */
using System.Collections.Generic;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;

namespace SYVIRO.Calculate.ContractModel
{
    public class TerminalEquipmentContract : ITerminalEquipment
    { 
        public bool IsWork { get; set; }

        public int Count { get; set; }
        public IWire Wire { get; set; }
        public ETypeTerminal TypeTerminal { get; set; }
        public float EmergencyHeatingTemperature { get; set; }
        public float PermissibleHeatingTemperature { get; set; }
        public IEnumerable<ICurrentLoad> CurrentLoadLong { get; set; }
        public IEnumerable<ICurrentLoad> CurrentLoadMaximum { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Nullable, so a current that was never set is kept apart from a current of zero.
        /// </summary>
        public float? Current { get; set; }
        /// <summary>
        /// Declared as byte, so Position is limited to the range 0 to 255.
        /// </summary>
        public byte Position { get; set; }
        public int Group { get; set; }
    }
}
