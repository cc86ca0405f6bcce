/*
 * A flat row describing one terminal equipment entry on a line: optional equipment and wire ids,
 * its type, group, working flag, Dc name, workplace code, count, current as text and terminal
 * position.
 */
using SYVIRO.Models.Enums;
using System;

namespace SYVIRO.Models
{
    public class TerminalEquipmentRow
    {
        public Guid Id { get; set; }
        public Guid? EquipmentId { get; set; }
        public Guid? WireId { get; set; }
        public string EquipmentName { get; set; }
        public Guid EquipmentTypeId { get; set; }
        public string EquipmentTypeName { get; set; }
        public int Group { get; set; }
        public bool IsWork { get; set; }
        public string DcName { get; set; }
        public string CodeWorkingPlace { get; set; }
        public int Count { get; set; }
        public string Current { get; set; }
        public EPositionTerminal Position { get; set; }
        public Guid LineId { get; set; }
    }
    
}
