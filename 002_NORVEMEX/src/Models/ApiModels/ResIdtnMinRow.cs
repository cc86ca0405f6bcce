/*
 * One row of minimal IIdtnRow values for a terminal temperature type and current type, together
 * with the current.
 */
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;
using System.Collections.Generic;

namespace SYVIRO.Calculate.Models.ApiModels
{
	public class ResIdtnMinRow
	{
		public ETemperatureTerminal Temperature { get; set; }
		public ETypeTerminalCurrent TypeCurrent { get; set; }
		public double Current { get; set; }
		public IList<IIdtnRow> MinValues { get; set; }
	}
}
