/*
 * Output for a line's terminal equipment: name, end points, count, and a list of IIdtnRow rows
 * that the constructor creates empty so rows can be added directly.
 */
using System.Collections.Generic;
using SYVIRO.Calculate.Contract;

namespace SYVIRO.Calculate.Models
{
    public class ResTerminalEquipment : ICalcTerminal
    { 
        public string Name { get; set; }

        public string From { get; set; }
        public string To { get; set; }
        //Количество
        public int Count { get; set; }
        public IList<IIdtnRow> Terminals { get; set; }

        public ResTerminalEquipment()
        {
            Terminals = new List<IIdtnRow>();
        }
    }
}
