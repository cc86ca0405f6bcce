/*
 * Searches for the largest current a span's wire can carry before its sag brings it too close to
 * the ground or to a barrier. Both searches use the same chain. Current gives wire temperature
 * through Wires.TemperatureWire, and temperature gives stress through Sigms.SigmaRByCondition.
 * Stress gives equivalent span lengths through LengthSpans.LengthEqSpan, and from those come sags
 * and finally a clearance. Current is raised in steps of 100, then 10, 1 and finer, backing off
 * one step each time the clearance limit is crossed. If no positive current fits, the wire
 * temperature is instead lowered from air temperature one degree at a time. Outcomes are returned
 * as integer status codes with out values.
 */
using SYVIRO.Calculate.CalculatePart.Axes;
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.CalculatePart.LengthSpan;
using SYVIRO.Calculate.CalculatePart.Sags;
using SYVIRO.Calculate.CalculatePart.Wires;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Models;
using System.Collections.Generic;
using System.Numerics;

namespace SYVIRO.Calculate.CalculatePart.Mech
{
    internal class MechCalc : IMechCalc, IApiCalc
	{

		/// <summary>
		/// These bounds stop every search loop; reaching the upper one gives status 1, and reaching
		/// the lower one gives status 2 or −1.
		/// </summary>
		const float _maxPossibleWireTemp = 250;
		const float _minPossibleWireTemp = -20;

		public MethodsAPI API { get; set; }
		public MechCalc(MethodsAPI api)
		{
			API = api;
		}

		/// <summary>
		/// Gives the lowest wire height above ground for one stress value. The two equivalent span
		/// lengths that LengthEqSpan fills in each feed Sag, Spans.MinToGround combines both sags,
		/// and only HMin is kept.
		/// </summary>
		public float MinToGroundCalc(float sigm0, float ga, float deltaHWire, ISpan span)
		{
			float lengthSpanMax = 0;
			float lengthSpanMin = 0;
			API.LengthSpans.LengthEqSpan(ga, sigm0, span.LengthSpan, deltaHWire, ref lengthSpanMin, ref lengthSpanMax);
			var sagMax = API.Sags.Sag(sigm0, ga, lengthSpanMax);
			var sagMin = API.Sags.Sag(sigm0, ga, lengthSpanMin);
			var minToGround = API.Spans.MinToGround(ga, sigm0, sagMax, sagMin, lengthSpanMax, lengthSpanMin, span);
			return minToGround.HMin;
		}

		/// <summary>
		/// Returns 0 with the found current and temperature, 1 when current reaches 50000 or
		/// temperature reaches the upper bound, and 2 when cooling reaches the lower bound; with
		/// ice present it returns 0 with both outputs 0.
		/// </summary>
		public int MaxWireTemperatureBySize(float ga, float gaMass, float deltaHWire, ISpan span, out float iWire, out float tWire, IConditionPoints condition = null)
		{
			float icur = 0;
			float step = 100;
			float t = 0;
			float f = 0;

			IConditionPoints currentCondition = span.Condition;
			// Sigm0 is written into the span's own condition before a supplied condition replaces
			// it, so a supplied condition keeps its own Sigm0 here.
			currentCondition.Sigm0 = API.Sigms.SigmaR0(span);

			if(condition != null)
			{
				currentCondition = condition;
			}

			var wire = span.Wire;

			if ( currentCondition.WallIce < 0.001f && currentCondition.SpecificWeightIce < 0.001f)
			{
				while (step > 0.1f && t < _maxPossibleWireTemp)
				{
					t = API.Wires.TemperatureWire(currentCondition.AirTemperature, currentCondition.WindSpeed, currentCondition.WindDirection, icur, span, currentCondition);
					float sigmr = API.Sigms.SigmaRByCondition(span, t, ga, gaMass, span.LengthSpan, deltaHWire, currentCondition, wire);
					f = API.Mechs.MinToGroundCalc(sigmr, ga, deltaHWire, span);
					// Raises the current while the ground clearance f stays above the allowable
					// distance, recomputing temperature, stress and clearance after each step.
					while (f > span.AllowableDistanceGround && icur < 50000 && t < _maxPossibleWireTemp && t > _minPossibleWireTemp)
					{
						icur = icur + step;
						t = API.Wires.TemperatureWire(currentCondition.AirTemperature, currentCondition.WindSpeed, currentCondition.WindDirection, icur, span, currentCondition);
						sigmr = API.Sigms.SigmaRByCondition(span, t, ga, gaMass, span.LengthSpan, deltaHWire, currentCondition, wire);
						f = API.Mechs.MinToGroundCalc(sigmr, ga, deltaHWire, span);
					}
					if (icur >= 50000)
					{
						iWire = 0;
						tWire = 0;
						return 1;
					}
					// Backing off one step makes the next, ten-times-finer pass start from the
					// last current that still kept clearance. Example: with a step of 100,
					// stopping at 700 resumes at 600 with a step of 10.
					if (icur > 0.0001f)
					{
						icur = icur - step;
					}
					step /= 10;
				}

				if (t >= _maxPossibleWireTemp)
				{
					iWire = 0;
					tWire = 0;
					return 1;
				}

				// A current that never rose above zero means clearance was already short with no
				// current, so the search switches to lowering the wire temperature until clearance
				// is met or becomes non-positive.
				if (icur < 0.0001f)
				{
					t = currentCondition.AirTemperature;
					while (f < span.AllowableDistanceGround && f > 0 && t < _maxPossibleWireTemp && t > _minPossibleWireTemp)
					{                        
						t--;
						var sigmr = API.Sigms.SigmaRByCondition(span, t, ga, gaMass, span.LengthSpan, deltaHWire, currentCondition, wire);
						f = API.Mechs.MinToGroundCalc(sigmr, ga, deltaHWire, span);
					}

					if(t <= _minPossibleWireTemp)
					{
						iWire = 0;
						tWire = 0;
						return 2;
                    }
				}
			}

			iWire = icur;
			tWire = t;
			return 0;
		}

		/// <summary>
		/// Runs the barrier search once per barrier and returns one result per barrier. tWire
		/// becomes the lowest temperature over barriers whose status is not 1, or stays at the
		/// upper bound if every barrier has status 1; with no barriers it is 0.
		/// </summary>
		public IList<ICalcBarrier> BarrierBySize(float ga, float gaMass, float deltaHWire, ISpan span, out float tWire, IConditionPoints condition = null)
		{
			tWire = 0;
			IList<ICalcBarrier> barriers = new List<ICalcBarrier>();
			if (span.Barriers.Count > 0)
			{
				tWire = _maxPossibleWireTemp;
				foreach(var barrier in span.Barriers)
				{
					var status = CalcIWireBySize(ga, gaMass, deltaHWire, span, barrier,
						out float iWire, out float tCurrentWire, out float hWire, condition);

					// Example: two barriers with status 0 at 80 and 65 give 65; a status-1 barrier
					// never lowers tWire.
					tWire = tWire < tCurrentWire || status == 1 ? tWire : tCurrentWire;

					// Itp and Tdp are null when the barrier has no allowable distance; Hgbar and
					// the status are always filled in.
					barriers.Add(new ResBarrier
					{
						ID = barrier.ID,
						Itp = barrier.AllowableDistanceBarrier == null ? null : (float?)iWire,
						Tdp = barrier.AllowableDistanceBarrier == null ? null : (float?)tCurrentWire,
						Hgbar = hWire,
						AllowableDistanceBarrier = barrier.AllowableDistanceBarrier,
						StatusBarrier = status,
						CurrentNorming = barrier.CurrentNorming,
						TemperatureNorming = barrier.TemperatureNorming,
                        SpanLengthNormingValue = barrier.SpanLengthNormingValue
					});
				}
			}
			return barriers;
        }

		/// <summary>
		/// Returns 0 on success, 1 when there is no barrier, no positive allowable distance, ice,
		/// current reaching 50000 or temperature reaching the upper bound, and −1 when temperature
		/// reaches the lower bound.
		/// </summary>
		private int CalcIWireBySize(float ga, float gaMass, float deltaHWire, ISpan span, IBarrier barrier,
			out float iWire, out float tWire, out float hWire,
			IConditionPoints condition = null)
		{
			iWire = 0;
			tWire = 0;
			hWire = 0;
			float icur = 0;
			float step = 100;
			float T = 0;
			float Hgprz = 0;
			float LpBig = 0, LpSmall = 0;

			if (barrier == null)
			{
				return 1;
            }

			var allowableDistanceBarrier = barrier.AllowableDistanceBarrier;
			var barrierHeight = barrier.Height;
			var barrierDistance = barrier.Distance;

			// A null allowable distance compares as false, so it also leads to status 1.
			if (!(allowableDistanceBarrier > 0))
			{
				return 1;
            }

			IConditionPoints currentCondition = span.Condition;

			if (condition != null)
			{
				currentCondition = condition;
			}

			if (currentCondition.WallIce > 0.001f || currentCondition.SpecificWeightIce > 0.001f)
			{
				return 1;
			}

			// Unlike MaxWireTemperatureBySize, Sigm0 is written after the supplied condition is
			// chosen, so a passed condition is modified.
			currentCondition.Sigm0 = API.Sigms.SigmaR0(span);

			var wire = span.Wire;

			// T starts at 0, inside both bounds, so the first pass always runs.
			while (step > 0.1f && T < _maxPossibleWireTemp && T > _minPossibleWireTemp)
			{				
				T = API.Wires.TemperatureWire(currentCondition.AirTemperature, currentCondition.WindSpeed, currentCondition.WindDirection, icur, span);
				float sigmr = API.Sigms.SigmaRByCondition(span, T, ga, gaMass, span.LengthSpan, deltaHWire, currentCondition, wire);
				API.LengthSpans.LengthEqSpan(ga, sigmr, span.LengthSpan, deltaHWire, ref LpSmall, ref LpBig);
				var sagMax = API.Sags.Sag(sigmr, ga, LpBig);
				var sagMin = API.Sags.Sag(sigmr, ga, LpSmall);                
				// The barrier's distance is shifted by half of one equivalent span length, chosen
				// by which support top, altitude plus support height, is higher. Example: a
				// distance of 40 and LpSmall of 180 give 40 − 90 = −50.
				var btopDistance = barrierDistance + ((span.Altitude1 + span.HeightSupport1 >= span.Altitude2 + span.HeightSupport2 ? -LpSmall : -LpBig) / 2);
				Hgprz = API.Axes.YToAltitude(btopDistance, sagMax, sagMin, ga, sigmr, span.HeightSupport1, span.HeightSupport2, span.Altitude1, span.Altitude2) - barrierHeight - barrier.Altitude;


				// Hgprz is the wire's altitude at the barrier minus the barrier's height and
				// ground altitude; the current rises while this stays above the allowable
				// distance.
				while (Hgprz > allowableDistanceBarrier && icur < 50000 && T < _maxPossibleWireTemp && T > _minPossibleWireTemp)
				{					
					icur = icur + step;
					T = API.Wires.TemperatureWire(currentCondition.AirTemperature, currentCondition.WindSpeed, currentCondition.WindDirection, icur, span);
					sigmr = API.Sigms.SigmaRByCondition(span, T, ga, gaMass, span.LengthSpan, deltaHWire, currentCondition, wire);
					API.LengthSpans.LengthEqSpan(ga, sigmr, span.LengthSpan, deltaHWire, ref LpSmall, ref LpBig);
					sagMax = API.Sags.Sag(sigmr, ga, LpBig);
					sagMin = API.Sags.Sag(sigmr, ga, LpSmall);                    
					btopDistance = barrierDistance + ((span.Altitude1 + span.HeightSupport1 >= span.Altitude2 + span.HeightSupport2 ? -LpSmall : -LpBig) / 2);
					Hgprz = API.Axes.YToAltitude(btopDistance, sagMax, sagMin, ga, sigmr, span.HeightSupport1, span.HeightSupport2, span.Altitude1, span.Altitude2) - barrierHeight - barrier.Altitude;
				}

				if (icur >= 50000)
				{
					iWire = 0;
					tWire = 0;
					hWire = 0;
					return 1;
				}

				if (icur > 0.0001f)
				{
					icur = icur - step;
				}
				step /= 10;
			}

			if (T >= _maxPossibleWireTemp)
			{
				iWire = 0;
				tWire = 0;
				hWire = 0;
				return 1;
			}

			if (T <= _minPossibleWireTemp)
			{
				iWire = 0;
				tWire = 0;
				hWire = 0;
				return -1;
			}

			// As with ground clearance, a zero current switches the search to cooling the wire one
			// degree at a time from air temperature.
			if (icur < 0.0001f)
			{
				T = currentCondition.AirTemperature;
				while (Hgprz < allowableDistanceBarrier && Hgprz > 0 && T < _maxPossibleWireTemp && T > _minPossibleWireTemp)
				{
					T--;
					var sigmr = API.Sigms.SigmaRByCondition(span, T, ga, gaMass, span.LengthSpan, deltaHWire, currentCondition, wire);
					API.LengthSpans.LengthEqSpan(ga, sigmr, span.LengthSpan, deltaHWire, ref LpSmall, ref LpBig);
					var sagMax = API.Sags.Sag(sigmr, ga, LpBig);
					var sagMin = API.Sags.Sag(sigmr, ga, LpSmall);
					var btopDistance = barrierDistance + ((span.Altitude1 + span.HeightSupport1 >= span.Altitude2 + span.HeightSupport2 ? -LpSmall : -LpBig) / 2);
					Hgprz = API.Axes.YToAltitude(btopDistance, sagMax, sagMin, ga, sigmr, span.HeightSupport1, span.HeightSupport2, span.Altitude1, span.Altitude2) - barrierHeight - barrier.Altitude;
				}

				if (T <= _minPossibleWireTemp)
				{
					iWire = 0;
					tWire = 0;
					hWire = 0;
					return -1;
				}
			}

			tWire = T;
			hWire = Hgprz;
			// The current per wire is computed at the found temperature and multiplied by the
			// span's wire count.
			iWire = span.CountWire * API.Currents.CalculateCurrentBase(span, tWire, wire: wire, condition: currentCondition);

			return 0;
		}
	}
}
