/*
 * Adapts a stored CurrentLoad to the calculation's ICurrentLoad, copying the current value as
 * TheCurrent along with the terminal link.
 */
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;
using System;

namespace SYVIRO.Models.ContractModels.Line
{
    public class CurrentLoadContract : ICurrentLoad
    {
        public CurrentLoadContract(CurrentLoad current)
        {
            this.TheCurrent = current.Current;
            this.TerminalEquipmentId = current.TerminalEquipmentId;
            // These casts convert by numeric value between the model enums and the
            // SYVIRO.Calculate.Enums types, so matching members in both sets must share the same
            // number.
            this.Temperature = (ETemperatureTerminal)current.Temperature;
            this.Type = (ETypeTerminalCurrent)current.Type;
            this.Time = (ETimeTerminal)current.Time;
        }
        public float TheCurrent { get; set; }
        public Guid TerminalEquipmentId { get; set; }
        public ETemperatureTerminal Temperature { get; set; }
        public ETimeTerminal Time { get; set; }
        public ETypeTerminalCurrent Type { get; set; }
    }
}
