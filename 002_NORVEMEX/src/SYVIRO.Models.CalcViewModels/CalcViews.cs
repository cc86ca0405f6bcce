using System;
using System.Collections.Generic;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;
using SYVIRO.Calculate.Models;
using SYVIRO.Calculate.Models.ApiModels;

namespace SYVIRO.Models.CalcViewModels
{
	//--------------------------------------------------
	/// <summary>
	/// Результат расчёта пролёта вместе с исходными данными пролёта
	/// </summary>
	public class SpanCalcView : ResSpan
	{
		public SpanCalcView()
		{
		}

		/// <summary>
		/// Copies every property declared on ICalcSpan by reflection. Each such property needs a
		/// setter reachable through the interface, or SetValue throws.
		/// </summary>
		public SpanCalcView(ICalcSpan span, ISpan baseSpan)
		{
			foreach (var property in typeof(ICalcSpan).GetProperties())
			{
				property.SetValue(this, property.GetValue(span));
			}
			// The source span is kept by reference, not copied.
			BaseSpan = baseSpan;
		}

		public ISpan BaseSpan { get; set; }

		public string TypeAirPolutionName { get; set; }

		/// <summary>Ток, ограниченный габаритом до земли</summary>
		public string TextHabaritCurrent(string format) => Text(ItoGround, format);

		/// <summary>Температура провода, ограниченная габаритом до земли</summary>
		public string TextGroundTemperature(string format) => Text(TemperWireToGround, format);

		/// <summary>Температура провода, ограниченная габаритом до препятствий</summary>
		public string TextBarrierTemperature(string format) => Text(TemperWireToBarrier, format);

		// расчёт отмечает 1e6, если габарит не ограничивает, и -1e6, если он нарушен уже без тока
		private static string Text(float value, string format) => value >= 1e6f ? "> max" : value <= -1e6f ? "—" : value.ToString(format);
	}

	//--------------------------------------------------
	/// <summary>
	/// Результат расчёта линии: пролёты с их результатами
	/// </summary>
	public class LineCalcView
	{
		/// <summary>
		/// The given spans list and SpanError list are kept by reference. SpanCalcViews starts
		/// empty for callers to fill.
		/// </summary>
		public LineCalcView(ICalcLine line, IList<ISpan> spans)
		{
			Name = line.Name;
			VoltageClassName = line.VoltageClassName;
			SpanError = line.SpanError;
			Spans = spans;
			SpanCalcViews = new List<SpanCalcView>();
		}

		public string Name { get; set; }
		public string VoltageClassName { get; set; }
		public IList<Guid> SpanError { get; set; }
		public IList<ISpan> Spans { get; set; }
		public IList<SpanCalcView> SpanCalcViews { get; set; }
	}

	//--------------------------------------------------
	/// <summary>
	/// Токи концевого оборудования линии по температурам воздуха
	/// </summary>
	public class TerminalCalcView
	{
		/// <summary>
		/// Row, minimum and note lists start empty. TableRowsCount stays null until assigned.
		/// </summary>
		public TerminalCalcView()
		{
			Rows = new List<IIdtnRow>();
			MinValues = new List<ResIdtnMinRow>();
			Notes = new List<NoteTerminalRow>();
		}

		public Guid ID { get; set; }
		public string Name { get; set; }
		public string AdditionName { get; set; }
		public string From { get; set; }
		public string To { get; set; }
		public Dictionary<int, int> TableRowsCount { get; set; }
		public IList<IIdtnRow> Rows { get; set; }
		public List<ResIdtnMinRow> MinValues { get; set; }
		public List<NoteTerminalRow> Notes { get; set; }
	}

	//--------------------------------------------------
	/// <summary>
	/// Примечание к таблице токов: какое оборудование ограничивает ток
	/// </summary>
	public class NoteTerminalRow
	{
		public ETypeTerminal Type { get; set; }
		public ETypeTerminalCurrent TypeCurrent { get; set; }
		public string Note { get; set; }
		public int SortGroup { get; set; }
	}
}
