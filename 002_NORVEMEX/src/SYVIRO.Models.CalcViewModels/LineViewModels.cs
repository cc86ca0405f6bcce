/*
 * Display models for span and line calculation results. SpanCalcViewEx and LineCalcViewEx size
 * their per-temperature arrays by the number of distinct ETemperatureTerminal values. Index i in
 * Icont, Iemrg, Igrnd, Ibar and Iminimals therefore refers to the same temperature type.
 * IsCriticalSpan compares a span's currents with the line minima in Iminimals. The other classes
 * hold named value lists, captions and error messages.
 */
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SYVIRO.Models.CalcViewModels
{
	//--------------------------------------------------
	public class SpanCalcViewExHeightConditions
	{
		public string I { get; set; }
		public string Tair { get; set; }
		public string Vwind { get; set; }
		public string Lspan { get; set; }
	}


	//--------------------------------------------------
	public class SpanCalcViewEx
	{
		public string Supports { get; set; }
		public string Phase { get; set; }
		public string Wire { get; set; }
		public double[] Icont { get; set; }
		public double[] Iemrg { get; set; }
		public double Tgrnd { get; set; }
		public double?[] Igrnd { get; set; }
		public double Tbar { get; set; }
		public double?[] Ibar { get; set; }


		public double Hmingrnd { get; set; }
		public double Hminbar { get; set; }


		public SpanCalcViewExHeightConditions CondMinGround { get; set; }
		public SpanCalcViewExHeightConditions CondMinBarrier { get; set; }
		public bool HasBarriers { get; set; }

		public double Tcont { get; set; }
		public double Temrg { get; set; }

		public SpanCalcViewEx()
		{
			// Distinct drops enum members that share a numeric value, keeping the array length
			// equal to the number of distinct values.
			Array temperatureTypes = Enum.GetValues(typeof(ETemperatureTerminal)).Cast<ETemperatureTerminal>().Distinct().ToArray();
			Icont = new double[temperatureTypes.Length];
			Iemrg = new double[temperatureTypes.Length];

			// A null entry means no ground or barrier current exists for that temperature type.
			Igrnd = new double?[temperatureTypes.Length];
			Ibar = new double?[temperatureTypes.Length];

			CondMinGround = new SpanCalcViewExHeightConditions();
			// Dashes are shown until the conditions of the minimal height are filled in.
			CondMinGround.I = "—";
			CondMinGround.Tair = "—";
			CondMinGround.Vwind = "—";
			CondMinGround.Lspan = "—";

			CondMinBarrier = new SpanCalcViewExHeightConditions();
			CondMinBarrier.I = "—";
			CondMinBarrier.Tair = "—";
			CondMinBarrier.Vwind = "—";
			CondMinBarrier.Lspan = "—";

			HasBarriers = false;
		}
	}


	//--------------------------------------------------
	public class LineCalcViewEx
	{
		public IList<SpanCalcViewEx> Spans { get; set; }
		public IList<string> SpanNameError { get; set; }
		public double[] Iminimals { get; set; }
		public LineCalcViewEx()
		{
			Spans = new List<SpanCalcViewEx>();
			SpanNameError = new List<string>();

			Array temperatureTypes = Enum.GetValues(typeof(ETemperatureTerminal)).Cast<ETemperatureTerminal>().Distinct().ToArray();
			Iminimals = new double[temperatureTypes.Length];
			for (int i = 0; i < temperatureTypes.Length; i++)
			{
				// Minima start at double.MaxValue so the first real current replaces them. Until
				// then, IsCriticalSpan returns true for any span with finite emergency currents.
				Iminimals[i] = double.MaxValue;
			}
		}

		public bool IsCriticalSpan(SpanCalcViewEx span)
		{
			for (int i = 0; i < this.Iminimals.Length; i++)
			{
				// A span is critical when any of its currents at some temperature type is below
				// the line minimum plus 0.1. For example, a minimum of 250.0 and an Iemrg of
				// 250.05 count as critical.
				if (span.Iemrg[i] < this.Iminimals[i] + 0.1)
				{
					return true;
				}
				// Null ground and barrier currents are skipped, so a span without them can be
				// critical only through Iemrg.
				if (span.Igrnd[i] != null && span.Igrnd[i] < this.Iminimals[i] + 0.1)
				{
					return true;
				}
				if (span.Ibar[i] != null && span.Ibar[i] < this.Iminimals[i] + 0.1)
				{
					return true;
				}
			}
			return false;
		}
	}



	//--------------------------------------------------
	public class LineDtnSpecifiedCalc
	{
		public string CalcName { get; set; }
		public List<float> Values { get; set; }
	}

	//--------------------------------------------------
	public class LineDtnCalcView
	{
		public List<LineDtnSpecifiedCalc> Calcs { get; set; }
		public List<string> Captions { get; set; }
		public List<string> Errors { get; set; }
	}

	//--------------------------------------------------
	public class WireDtnSpecifiedCalc
	{
		public string CalcTypeName { get; set; }
		public List<float> Values { get; set; }
	}

	//--------------------------------------------------
	public class WireDtnCalc
	{
		public Guid WireId { get; set; }
		public string WireName { get; set; }
		public List<WireDtnSpecifiedCalc> DtnCalcs { get; set; }
	}
	//--------------------------------------------------
	public class WireDtnCalcView
	{
		public List<WireDtnCalc> WireCalcs { get; set; }
		public List<string> Captions { get; set; }
		public List<string> Errors { get; set; }
	}
}
