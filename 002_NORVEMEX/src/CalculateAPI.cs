/*
 * Static entry points that turn an overhead-line span or a whole line into load currents, wire
 * temperatures and the wire's mechanical state: sag, tension, and clearance to ground and to
 * barriers. Methods read the span's wire and weather condition and pass the physics to
 * CalculateBaseMethod. CalculateMechAll maps one wire temperature to a ResSpan. CalculateSpan
 * calls it repeatedly to find the current at which ground clearance reaches its allowed value, and
 * the steady wire temperature under the observed current. CalculateLine calls CalculateSpanAsync
 * for each span, one at a time, and orders the results by SortNumber.
 */
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.ContractModel;
using SYVIRO.Calculate.Exceptions;
using SYVIRO.Calculate.InternalModels;
using SYVIRO.Calculate.Models;
using SYVIRO.Calculate.Models.Internal;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYVIRO.Calculate
{
	/// <summary>
	/// Публичные методы для API
	/// </summary>
	public static class CalculateAPI
	{
		/// <summary>
		/// Определение расчетного максимального тока нагрузки
		/// </summary>
		/// <param name="span"> Пролет</param>
		public static float CurrentMaximum(ISpan span)
		{
			// The maximum current is the base current at the wire's maximum permitted temperature.
			// CurrentContinuous uses the fixed Const.PTmdd temperature in the same way.
			float maxTemp = CalculateBaseMethod.GetMaxTemperatureWire(span.Wire);
			return CalculateBaseMethod.CalculateCurrentBase(span, maxTemp);
		}

		/// <summary>
		/// Определение максимально допустимого тока нагрузки для недлительно работающего участка воздушной линии
		/// </summary>
		/// <param name="span"> Пролет</param>
		public static float CurrentContinuous(ISpan span)
		{
			return CalculateBaseMethod.CalculateCurrentBase(span, Const.PTmdd);
		}

		/// <summary>
		/// Устанавливаем температуру нагрева провода
		/// </summary>
		/// <param name="tAir"> Температура воздуха</param>
		/// <param name="tWireS"> Начальная температура провода</param>
		/// <param name="span"> Пролет</param>
		public static float SetupTemperatureWire(float tAir, ISpan span, float? tWireS = null)
		{
			IEnumerable<IPointF> points = new List<IPointF>();
			IConditionPoints conditionPoints = span.Condition;
			IWire wire = span.Wire;
			float tPrev = tAir;
			// With no starting temperature, iteration starts 2 degrees below air temperature, so
			// tPrev and tcur differ and the loop runs at least once. If tWireS equals tAir, the
			// loop is skipped and tAir is returned.
			float tcur = tWireS == null ? (tAir - 2.0f) : (float)tWireS;
			// Rc is evaluated at the higher of the two support altitudes.
			float highest_altitude = span.Altitude1 > span.Altitude2 ? span.Altitude1 : span.Altitude2;

			// The condition current is split evenly over CountWire wires and then squared, so
			// CountWire must be positive. For example, 600 A over 2 wires gives 300² = 90000.
			float amperSquare = conditionPoints.TheCurent * conditionPoints.TheCurent / span.CountWire / span.CountWire;
			float amt = 0.0f;
			float step = 0.1f;
			// Explicit time stepping stops when one step changes the temperature by at most 0.01,
			// or after about 1000 steps, since amt grows by 0.1 up to 100.
			while (Math.Abs(tPrev - tcur) > 0.01 && amt < 100)
			{
				tPrev = tcur;
				// All heat coefficients are taken at the previous temperature, except cWire, which
				// uses tcur.
				float alf = CalculateBaseMethod.Alfas.AlfaT(tPrev, tAir, conditionPoints.WindSpeed,
					conditionPoints.WindDirection, span.Wire.DiameterWire);
				float rn = CalculateBaseMethod.Rn(tPrev, span.Wire.Resistivity20, span.Wire.B);
				float rc = CalculateBaseMethod.Rc(highest_altitude, span.Wire.DiameterWire, span.GeographicLatitude,
				span.OrientationSpan, conditionPoints.TypeAirPolution, conditionPoints.DateCreate.Month);
				float rv = CalculateBaseMethod.Rv(alf, tPrev, tAir);
				float cWire = CalculateBaseMethod.Util.CWire(wire.SpecificMassAluminium, wire.SpecificMassSteel, tcur);
				// The temperature rises by the heat balance (amperSquare·rn + rc − rv), scaled by
				// the step and divided by the heat capacity cWire. A negative balance cools the
				// wire.
				tcur += (step * 60.0f / cWire) * 1000 * (amperSquare * rn + rc - rv);

				amt += step;
				points.Append(new PointF(amt, tcur));
			}
			return tcur;
		}
		public static float GetTemperatureWire(ISpan span)
		{
			// Wire temperature under the span's own observed current, air temperature and wind.
			return CalculateBaseMethod.TemperatureWire(span.Condition.AirTemperature, span.Condition.WindSpeed, span.Condition.WindDirection, span.Condition.TheCurent, span);
		}

		/// <summary>
		/// Рассчитать провод
		/// </summary>
		/// <param name="tWire"> Температура провода</param>
		/// <param name="span"> Пролет, для которого необходим расчет</param>
		/// <param name="withPoints"> Расчет точек провода</param>
		public static ResSpan CalculateMechAll(float tWire, ISpan span, bool withPoints = false)
		{
			// The stress SigmR and Ga at the given wire temperature drive every quantity that
			// follows.
			SigmaRResult sigmaR = CalculateBaseMethod.Sigms.GetSigmaBySource(tWire, span);
			IWire wire = span.Wire;
			float lEqSpanBig = 0.0f;
			float lEqSpanSmall = 0.0f;
			float lenSpan = span.LengthSpan;
			float deltaH = CalculateBaseMethod.DeltaHWire(span.Altitude1, span.HeightSupport1, span.Altitude2, span.HeightSupport2);
			float tj = 0;
			float wireSection = wire.SquareAluminiumRated + wire.SquareSteelRated;
			float Ga = sigmaR.Ga;
			tj = sigmaR.SigmR;

			// Определяем эквивалентные пролеты
			CalculateBaseMethod.LengthEqSpan(Ga, tj, lenSpan, deltaH, ref lEqSpanSmall, ref lEqSpanBig);

			// Определяем стрелу провеса
			float sagSmall = CalculateBaseMethod.Sags.SagSmall(tj, Ga, lEqSpanBig);
			// sagSmall uses the big equivalent span and sagBig uses the small one. Both feed the
			// tension, ground and barrier calculations below.
			float sagBig = CalculateBaseMethod.Sags.SagSmall(tj, Ga, lEqSpanSmall);

			// Определяем тяжения
			float tractionMv = CalculateBaseMethod.TractionMax(CalculateBaseMethod.Sigms.SigmaMax(Ga, tj, sagSmall), wireSection);
			float tractionBm = CalculateBaseMethod.TractionMax(CalculateBaseMethod.Sigms.SigmaMax(Ga, tj, sagBig), wireSection);
			// The larger of the two tensions is reported as Tj, while Sigm0 keeps the stress tj.
			float tjh = tractionMv > tractionBm ? tractionMv : tractionBm;

			// Определяем макс стрелу провеса
			float sagMax = CalculateBaseMethod.Sags.MaxSagByX(CalculateBaseMethod.Sags.XForSag(span.LengthSpan, lEqSpanBig),
				lEqSpanBig, lenSpan, sagSmall, sagBig, Ga, tj);

			// Ground clearance is sampled at 100 points, one hundredth of the span apart, in two
			// passes with different start coordinates. hGround starts at the first support's
			// height and keeps the smallest wire-minus-ground difference.
			float step = lenSpan / 100;
			// The first pass starts at (lenSpan − lEqSpanBig)/4. For example, a 300 m span with a
			// 400 m big equivalent span starts at −25 m.
			float y = (-lEqSpanBig + lenSpan) / 4;
			float hGround = span.HeightSupport1;
			for (int i = 0; i < 100; i++)
			{
				float yx = CalculateBaseMethod.Axes.Yx(y, Ga, tj);
				float ygr = CalculateBaseMethod.Axes.yEarth(span.Reliefs, y, sagSmall, sagBig, lEqSpanBig, lEqSpanSmall, Ga, tj, span.HeightSupport1, span.HeightSupport2);
				if (hGround > (yx - ygr))
				{
					hGround = (yx - ygr);
				}
				y += step;
			}
			// The second pass starts at −lEqSpanBig/2. With the same numbers it covers −200 m up
			// to 97 m.
			y = -lEqSpanBig / 2;
			for (int i = 0; i < 100; i++)
			{
				float yx = CalculateBaseMethod.Axes.Yx(y, Ga, tj);
				float ygr = CalculateBaseMethod.Axes.yEarth(span.Reliefs, y, sagSmall, sagBig, lEqSpanBig, lEqSpanSmall, Ga, tj, span.HeightSupport1, span.HeightSupport2);
				if (hGround > (yx - ygr))
				{
					hGround = (yx - ygr);
				}
				y += step;
			}

			WirePoints pointsOfWire = new WirePoints();
			// Without withPoints the result carries an empty WirePoints, but barrier distances are
			// still filled in below.
			if (withPoints == true)
				pointsOfWire = CalculateBaseMethod.PointsOfWire.GetAllPoints(span.Reliefs, tj, Ga, lenSpan, lEqSpanBig, lEqSpanSmall,
					deltaH, span.Altitude1, span.HeightSupport1, span.Altitude2, span.HeightSupport2, sagSmall, sagBig, sagMax);

			pointsOfWire.DistancesOfBarrier = CalculateBaseMethod.PointsOfWire.GetDistanceToBarriers(span.Barriers, span.Reliefs,
				sagSmall, sagBig, lEqSpanBig, lEqSpanSmall, Ga, tj, span.HeightSupport1, span.HeightSupport2);

			var resSpan = new ResSpan
			{
				ID = span.ID,
				SortNumber = span.SortNumber,
				PointsOfWire = pointsOfWire,
				Tj = tjh,
				Sigm0 = tj,
				SagBig = sagBig,
				SagSmall = sagSmall,
				SagMax = sagMax,
				HgroundMin = hGround,
				AllowableDistanceGround = span.AllowableDistanceGround
			};

			resSpan.ID = span.ID;
			// BarrierMinID is the barrier with the smallest distance. With no barriers it keeps
			// its default.
			if (resSpan.PointsOfWire != null && resSpan.PointsOfWire.DistancesOfBarrier.Count > 0)
				resSpan.BarrierMinID = resSpan.PointsOfWire.DistancesOfBarrier.OrderBy(b => b.Value).FirstOrDefault().Key;

			return resSpan;
		}

		/// <summary>
		/// Расчитать точки провода
		/// </summary>
		/// <param name="span">пролет для расчета</param>
		public static IWirePoints GetWirePoints(float tWire, ISpan span)
		{
			// Any exception during the calculation makes this method return null instead of
			// throwing.
			try
			{
				// Действия
				WirePoints wirePoints = new WirePoints();

				SigmaRResult sigmaR = CalculateBaseMethod.Sigms.GetSigmaBySource(tWire, span);

				float sigM0 = sigmaR.SigmR;
				float Ga = sigmaR.Ga;
				float lEqSpanBig = 0;
				float lEqSpanSmall = 0;
				float lenSpan = span.LengthSpan;
				float deltaH = CalculateBaseMethod.DeltaHWire(span.Altitude1, span.HeightSupport1, span.Altitude2, span.HeightSupport2);
				CalculateBaseMethod.LengthEqSpan(sigmaR.Ga, sigmaR.SigmR, lenSpan, deltaH, ref lEqSpanSmall, ref lEqSpanBig);
				float sagSmall = CalculateBaseMethod.Sags.SagSmall(sigM0, Ga, lEqSpanBig);
				float sagBig = CalculateBaseMethod.Sags.SagSmall(sigM0, Ga, lEqSpanSmall);

				float xKoord = CalculateBaseMethod.Sags.XForSag(span.LengthSpan, lEqSpanBig);
				float sagMax = CalculateBaseMethod.Sags.MaxSagByX(xKoord, lEqSpanBig, lenSpan, sagSmall, sagBig, Ga, sigM0);

				wirePoints = CalculateBaseMethod.PointsOfWire.GetAllPoints(span.Reliefs, sigM0, Ga, lenSpan, lEqSpanBig, lEqSpanSmall,
					deltaH, span.Altitude1, span.HeightSupport1, span.Altitude2, span.HeightSupport2, sagSmall, sagBig, sagMax);

				// Each barrier's value is the wire height above ground at the barrier's position
				// minus the barrier height. It overwrites any value GetAllPoints stored for that
				// ID.
				foreach (var barrier in span.Barriers)
				{
					if (!wirePoints.DistancesOfBarrier.ContainsKey(barrier.ID))
						wirePoints.DistancesOfBarrier.Add(barrier.ID, 0);

					// The barrier's Distance is shifted by half the big equivalent span into the
					// coordinate that yEarthToX takes.
					xKoord = barrier.Distance - lEqSpanBig / 2;
					wirePoints.DistancesOfBarrier[barrier.ID] =
						CalculateBaseMethod.Axes.yEarthToX(span.Reliefs, xKoord, sagSmall, sagBig, lEqSpanBig, lEqSpanSmall, Ga, sigM0, span.HeightSupport1, span.HeightSupport2) - barrier.Height;
				}

				return wirePoints;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Расчитать натяжение провода
		/// </summary>
		/// <param name="span">пролет для расчета</param>
		public static float? GetTensionWire(float tWire, ISpan span)
		{
			try
			{
				// The tension is SigmaR0 for the span's height difference between wire attachment
				// points. Any exception yields null.
				float highDifs = CalculateBaseMethod.DeltaHWire(span.Altitude1, span.HeightSupport1, span.Altitude2, span.HeightSupport2);
				float tension = CalculateBaseMethod.Sigms.SigmaR0(span, highDifs);
				return tension;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Расчет пролета
		/// </summary>
		/// <param name="span"> пролет </param>
		public static ICalcSpan CalculateSpan(ISpan span)
		{
			// res holds intermediate mechanical results. calcSpan is the object filled and
			// returned.
			ResSpan res = new ResSpan() { ID = span.ID, SortNumber = span.SortNumber };
			var calcSpan = new ResSpan() { ID = span.ID, SortNumber = span.SortNumber };
			// Провод 
			IWire wire = span.Wire;

			// Климатические условия
			IConditionPoints condition = span.Condition;
			try
			{
				float tdelta = 0.1f;

				float Tpro_prev;
				float T_wire_air = condition.AirTemperature;
				float Tpro;
				float Tc = CalculateBaseMethod.GetMaxTemperatureWire(wire);
				float tWireToGround = 0;
				float TWireToGround = 0;
				// The ground-clearance search runs only when there is no ice, meaning both wall
				// thickness and specific weight are below 0.001.
				if (condition.WallIce < 0.001f && condition.SpecificWeightIce < 0.001f)
				{
					// A coarse-to-fine search finds the current at which clearance falls to the
					// allowed distance. Each pass raises the current by the step while clearance
					// is above the limit (current up to 5000), steps back once, and divides the
					// step by ten. For example, if the limit is first reached at 430 A, the passes
					// settle at 400, 420, then 429.
					float tWireToGroundStep = 100;
					while (tWireToGroundStep > 0.1 && TWireToGround < 250)
					{
						TWireToGround = CalculateBaseMethod.TemperatureWire(condition.AirTemperature,
							condition.WindSpeed, condition.WindDirection, tWireToGround, span);
						res = CalculateMechAll(TWireToGround, span);
						while (res.HgroundMin > span.AllowableDistanceGround && tWireToGround < 5000)
						{
							tWireToGround += tWireToGroundStep;
							TWireToGround = CalculateBaseMethod.TemperatureWire(condition.AirTemperature,
							condition.WindSpeed, condition.WindDirection, tWireToGround, span);
							res = CalculateMechAll(TWireToGround, span);
						}
						if (tWireToGround > 0.0001)
						{
							tWireToGround -= tWireToGroundStep;
						}
						tWireToGroundStep /= 10;
					}
					// If clearance is already at or below the limit with zero current, the
					// temperature drops from air temperature in 1-degree steps, while clearance
					// stays between 0 and the limit, down to −50.
					if (condition.WallIce < 0.001f && condition.SpecificWeightIce < 0.001f && tWireToGround < 0.0001)
					{
						TWireToGround = condition.AirTemperature;
						while (res.HgroundMin < span.AllowableDistanceGround && res.HgroundMin > 0.0 && TWireToGround < 250 && TWireToGround > -50)
						{
							TWireToGround -= 1f;
							res = CalculateMechAll(TWireToGround, span);
						}
					}
				}

				// Tpro_prev starts 2 degrees off so the loop runs. Each round recomputes mechanics
				// and reheats from the previous temperature, stopping when the change is at most
				// 0.01 or after 1000 rounds.
				Tpro = T_wire_air;
				Tpro_prev = Tpro - 2.0f;
				float step = 0;
				while (Math.Abs(Tpro - Tpro_prev) > 0.01 && step < 100)
				{
					Tpro_prev = Tpro;
					res = CalculateMechAll(Tpro_prev, span);
					Tpro = SetupTemperatureWire(Tpro, span, Tpro_prev);
					step += tdelta;
				}
				res.Sigm0 = 0;
				// With ice wall above 0.1, mechanics are taken at air temperature. Otherwise they
				// use the last temperature of the iteration.
				if (condition.WallIce > 0.1)
				{
					res = CalculateMechAll(T_wire_air, span);
				}
				else {
					res = CalculateMechAll(Tpro_prev, span);
				}
				calcSpan.Tpro = Tpro;
				calcSpan.Imd = res.Imd;
				calcSpan.TemperWireToGround = TWireToGround;
				calcSpan.Tmd = Tc;
				calcSpan.PTmdd = Const.PTmdd;
				// Load currents are computed only without ice. With ice they are reported as zero.
				if (condition.WallIce < 0.001f && condition.SpecificWeightIce < 0.001f)
				{
					calcSpan.Imd = CurrentMaximum(span);
					calcSpan.Imdd = CurrentContinuous(span);
				}
				else
				{
					calcSpan.Imd = 0.0f;
					calcSpan.Imdd = 0.0f;
				}
				// ItoBarrier stores the clearance-limit current found by the search above.
				calcSpan.ItoBarrier = tWireToGround;
				var barrierList = new List<ICalcBarrier>();
				foreach (IBarrier barrier in span.Barriers)
				{
					// The lookup by barrier ID throws KeyNotFoundException if DistancesOfBarrier
					// lacks that barrier. .Result blocks until each barrier is calculated.
					barrierList.Add(InternalCalculateAPI.CalculateBarrier(span, barrier, res.PointsOfWire.DistancesOfBarrier[barrier.ID]).Result);
				}
				
				if (res.PointsOfWire != null && res.PointsOfWire.DistancesOfBarrier.Count > 0)
					calcSpan.BarrierMinID = res.PointsOfWire.DistancesOfBarrier.OrderBy(b => b.Value).FirstOrDefault().Key;
				else
					calcSpan.BarrierMinID = Guid.Empty;
				
				calcSpan.HgroundMin = res.HgroundMin;
				calcSpan.SagMax = res.SagMax;
				calcSpan.Sigm0 = res.Sigm0;
				calcSpan.Tj = res.Tj;
				calcSpan.Barriers = barrierList;
				calcSpan.AllowableDistanceGround = span.AllowableDistanceGround;
				// Breaking force is divided by the total rated section, by g, and by 2. For
				// example, 100000 over a section of 200 gives 250/g.
				calcSpan.AllowableVoltage = wire.BrakingForce / (wire.SquareAluminiumRated + wire.SquareSteelRated)/ Const.g/ 2f;
				calcSpan.AllowableMaxVoltage = wire.BrakingForce / Const.g / 2f;
				return calcSpan;
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Расчет линии
		/// </summary>
		/// <param name="spans"> Пролеты</param>
		public static ICalcLine CalculateLine(IEnumerable<ISpan> spans)
		{
			ICalcLine calc = new LineCalcContract();
			IList<ICalcSpan> resSpanList = new List<ICalcSpan>();
			foreach (ISpan span in spans)
			{
				// Spans are calculated one after another, blocking on each asynchronous call.
				resSpanList.Add(InternalCalculateAPI.CalculateSpanAsync(span).Result);
			}
			// OrderBy is deferred, so Spans is sorted by SortNumber each time it is enumerated.
			calc.Spans = resSpanList.OrderBy(s => s.SortNumber);
			return calc;
		}

		/// <summary>
		/// Расчет оконечного оборудования линии
		/// </summary>
		/// <param name="line"> Линия</param>
		public static void CalculateTerminalEquipment(ILine line)
		{
			try
			{
				if (line.Spans.Count() == 0)
				{
					throw new InvalidModelCalculationException("У линии нет ни одного пролета");
				}
			}
			catch (Exception)
			{

			}
		}
	}
}
