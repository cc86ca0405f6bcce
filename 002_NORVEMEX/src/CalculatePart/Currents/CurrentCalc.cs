/*
 * Computes the current a wire can carry at a given wire temperature from a heat balance: the power
 * the wire gives off to the air by convection and radiation, minus the absorbed solar power,
 * divided by the load-loss term, under a square root. The physics comes through the shared
 * MethodsAPI: Alfas gives the heat transfer coefficient, WeatherCriterions gives the cooling and
 * solar terms, and Wires gives the loss term. When a CalcIntermediate is passed, each term is also
 * recorded in it as a labelled breakdown.
 */
using System;
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Models;

namespace SYVIRO.Calculate.CalculatePart.Currents
{
    internal class CurrentCalc : ICurrentCalc, IApiCalc
    {



        public MethodsAPI API { get; set; }
        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="api">Set API methods</param>
        public CurrentCalc(MethodsAPI api)
        {
            API = api;
        }

        /// <summary>
        /// Calculate wire base current
        /// </summary>
        public float CalculateCurrentBase(ISpan span, float wireTemperature, float? airTemperature = null, IWire wire = null, IConditionPoints condition = null, CalcIntermediate inter = null)
        {
            // A missing wire, condition or air temperature falls back to the span's own value, so
            // a caller can override any one of them and inherit the rest.
            if (wire == null)
            {
                wire = span.Wire;
            }
            if (condition == null)
            {
                condition = span.Condition;
            }
            // The higher of the two end altitudes is the one passed to the solar term Rc.
            var max_alt = span.Altitude1 > span.Altitude2 ? span.Altitude1 : span.Altitude2;

            if (airTemperature == null)
            {
                airTemperature = condition.AirTemperature;
            }

            CalcIntermediate p1 = null;
            CalcIntermediate p2 = null;
            CalcIntermediate p3 = null;
            CalcIntermediate p4 = null;



            // Breakdown entries are built only when a breakdown is requested; otherwise p1 to p4
            // stay null and are passed as null into the calculators.
            if(inter != null)
            {
                p1 = new CalcIntermediate()
                {
                    Name = "Мощность, отдаваемая проводом в воздух за счет конвективного теплообмена и излучения, Вт",
                    Format = "N4",
                    Info = "Расчётная величина, монография с. 13",
                };

                p2 = new CalcIntermediate()
                {
                    Name = "Мощность солнечного излучения, поглощаемая проводом, Вт",
                    Format = "N4",
                    Info = "Расчётная величина, монография с. 8",
                };

                p3 = new CalcIntermediate()
                {
                    Name = "Нагрузочные потери в проводе, Вт",
                    Info = "Расчётная величина, монография с. 5",
                    Format = "N4",
                };

                p4 = new CalcIntermediate()
                {
                    Name = "Коэффициент теплоотдачи, Вт/(м2*С).",
                    Format = "N7",
                    Info = "Расчётная величина, монография с. 13",
                };
            }
            
            // Only Rv receives the equivalent diameter divided by 100; AlfaT receives both
            // diameters unscaled.
            var diameterWireEq = wire.DiameterWireEquivalent / 100;
            var alfaT = API.Alfas.AlfaT(wireTemperature, airTemperature.Value, condition.WindSpeed, condition.WindDirection, wire.DiameterWire, wire.DiameterWireEquivalent, p4);

            var p = API.WeatherCriterions.Rv(alfaT, wireTemperature, airTemperature.Value, diameterWireEq, p1);

            var s = API.WeatherCriterions.Rc(max_alt, wire.DiameterWire, span.GeographicLatitude, span.OrientationSpan, condition.TypeAirPolution, condition.DateCreate.Month, p2);

            var p_n = API.Wires.Rn(wireTemperature, wire.Resistivity20, 1.0f, wire, p3);

			if(inter != null)
			{
                // p4, the heat transfer coefficient, is nested under p1 because alfaT is an input
                // to the Rv result; magnetic losses are listed as a fixed zero.
                p1.Value = p;
                p1.Subresults.Add(p4);
                p4.Value = alfaT;
                p2.Value = s;
                p3.Value = p_n;

                inter.Subresults.Add(p1);
                inter.Subresults.Add(p2);
                inter.Subresults.Add(p3);
                inter.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Магнитные потери, Вт",
                    Value = 0,
                    Info = "Расчётная величина, монография с. 7",
                    Format = "N1",
                });
            }

            // When absorbed solar power exceeds cooling, no current balances the heat, so 0 is
            // returned instead of taking the square root of a negative number.
            if (p < s)
            {
                return 0;
            }
            // Solves I² · p_n = p − s. Example: p = 30, s = 10, p_n = 0.002 gives sqrt(20 / 0.002)
            // = 100.
            return Convert.ToSingle(Math.Sqrt((p - s) / p_n));
        }


        /// <summary>
        /// Calculate current by count
        /// </summary>
        /// <param name="current">Current</param>
        /// <param name="countWire">Count wires</param>
        public float CalculateCurrentToWire(float current, int countWire)
        {
            // Returns the square of each wire's share, not the current itself: 300 over 3 wires
            // gives 100², which is 10000.
            return Convert.ToSingle(Math.Pow(current / countWire, 2));
        }
    }
}
