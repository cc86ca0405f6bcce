/*
 * Holds a line's overload calculation result: air temperatures, one item per overload time with
 * its currents and the critical span's name, and error messages. The constructors create every
 * list empty, so callers can add to them without null checks.
 */
using System.Collections.Generic;

namespace SYVIRO.Calculate.Models.ApiModels
{
	public class OverloadLineCalcRes
	{
		public string LineName { get; set; }
		public List<float> AirTemperatures { get; set; }
		public List<OverloadLineCalcItem> OverloadTimeCalcs { get; set; }
		public List<string> CalculationErrors { get; set; }

		public OverloadLineCalcRes()
		{
			OverloadTimeCalcs = new List<OverloadLineCalcItem>();
			CalculationErrors = new List<string>();
			AirTemperatures = new List<float>();
		}
	}

	public class OverloadLineCalcItem
	{
		public int OverloadTime { get; set; }

		public List<float> Currents { get; set; }

		public string CriticalSpan { get; set; }

		public OverloadLineCalcItem()
		{
			Currents = new List<float>();
		}
	}
}
