/*
 * Computes the wire-side quantities of the heat balance: temperature limits with fallbacks, the
 * height difference between suspension points, the steady wire temperature for given weather and
 * current, resistance heating, and the current that holds a wire at a given temperature. The two
 * balance methods share the same terms. Resistive heating is built from Km, Kp, Resistivity20 and
 * the temperature coefficient Br, solar gain comes from the weather calculator, and convective
 * loss is AlfaT times the surface Pi·DiameterWireEquivalent/100. TemperatureWire solves the
 * balance for temperature by bisection, while CalculateWireCurrent solves it for current in closed
 * form.
 */
using SYVIRO.Calculate.Calculate;
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;
using SYVIRO.Calculate.Extension;
using SYVIRO.Calculate.Logger.Attributes;
using SYVIRO.Calculate.MathExtension;
using SYVIRO.Calculate.Models;
using System;

namespace SYVIRO.Calculate.CalculatePart.Wires
{
    internal class WireCalc : IWireCalc, IApiCalc
    {
        public MethodsAPI API { get; set; }

        public WireCalc(MethodsAPI api)
        {
            API = api;
        }

     

        public float GetMaxTemperatureWire(IWire wire)
        {
            float maxHeatT = wire.EmergencyHeatingTemperature;
            // A zero emergency temperature is treated as unset and replaced from Const.PTmd by
            // wire type: index 1 for Alumoniy, 2 for Copper, and 0 for Steel or any other type.
            // Nonzero values are returned as given.
            if (maxHeatT == 0)
                if (wire.TypeWire == ETypeWire.Alumoniy)
                    maxHeatT = Const.PTmd[1];
                else if (ETypeWire.Steel == wire.TypeWire)
                    maxHeatT = Const.PTmd[0];
                else if (ETypeWire.Copper == wire.TypeWire)
                    maxHeatT = Const.PTmd[2];
                else
                    maxHeatT = Const.PTmd[0];

            return maxHeatT;
        }

        public float GetPermissibleTemperatureWire(IWire wire)
        {
            float permHeatT = wire.PermissibleHeatingTemperature;
            // As above, zero means unset and falls back to Const.PTmdd.
            if (permHeatT == 0)
                permHeatT = Const.PTmdd;
            return permHeatT;
        }

        public float DeltaHWire(
            float altitude1,
            float heightSupport1,
            float altitude2,
            float heightSupport2
        )
        {
            // Returns the absolute difference of the two suspension heights, each being altitude
            // plus support height: 100+20 against 95+30 gives 5.
            return Math.Abs(altitude1 + heightSupport1 - altitude2 - heightSupport2);
        }

      

        public float TemperatureWire(float tAir, float vWind, float directionWind, float iWire, ISpan span, IConditionPoints condition = null)
        {
            var wire = span.Wire;
            // The higher of the two ground altitudes feeds the solar altitude factor. With no
            // condition given, span.Condition is used; if that is also null, air type Other makes
            // solar heating zero and month 0 is passed.
            var altitude = span.Altitude1 > span.Altitude2 ? span.Altitude1 : span.Altitude2;
            if (condition == null)
                condition = span.Condition;

            var Rc = API.WeatherCriterions.Rc(altitude, wire.DiameterWire, span.GeographicLatitude, span.OrientationSpan, condition?.TypeAirPolution ?? ETypeAir.Other, condition?.DateCreate.Month ?? 0);
            var Krp = API.Coeffs.Kp(wire);
            var Br = wire.Br(tAir);
            var Km = API.Coeffs.Km(wire);
            var R20 = wire.Resistivity20 / 1000;
            var S = Const.Pi * wire.DiameterWireEquivalent / 100;
            var I = API.Currents.CalculateCurrentToWire(iWire, span.CountWire);

            var A = Km * Krp * I * R20;

            // Bisection over tAir..1000, where y holds the balance at the lower bound. With tAir
            // 20, the 980-degree interval needs 17 halvings to shrink to 0.01 or below, well under
            // the 1000-iteration cap.
            var tmin = tAir;
            var tmax = 1000f;
            var t = tmin;
            var alfa = API.Alfas.AlfaT(t, tAir, vWind, directionWind, wire.DiameterWire, wire.DiameterWireEquivalent);
            var y = A * (1 + Br * (t - 20)) + Rc - alfa * S * (t - tAir);
            float px, ax, pt;
            int iter = 0;
            do
            {
                pt = (tmax + tmin) / 2;
                Br = wire.Br(pt);
                ax = API.Alfas.AlfaT(pt, tAir, vWind, directionWind, wire.DiameterWire, wire.DiameterWireEquivalent);
                px = A * (1 + Br * (pt - 20)) + Rc - ax * S * (pt - tAir);
                // If the midpoint has the same sign as the lower bound, the lower bound moves up.
                // A zero product counts as a sign change and lowers the upper bound instead. If
                // the balance never changes sign in the range, the lower bound keeps climbing and
                // the result approaches 1000.
                if (y * px > 0)
                {
                    tmin = pt;
                    y = px;
                }
                else
                {
                    tmax = pt;
                }
                iter += 1;
            } while ((Math.Abs(tmax - tmin) > 0.01) && (iter < 1000));
            // Returns the last midpoint rather than either bound.
            return pt;
        }

        /// <summary>
        /// Расчет сопротивления провода току
        /// </summary>
        public float Rn(float tWire, float resistance20, float currentToWire, IWire wire, CalcIntermediate inter = null)
        {
            var Krp = API.Coeffs.Kp(wire);
            var Bt = wire.Br(tWire);
            var Km = API.Coeffs.Km(wire);

            // Each subresult records one factor of the formula below, so the breakdown matches the
            // returned value.
            if (inter != null)
            {
                inter.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Cопротивление 1м провода постоянному току при температуре 20С, Ом",
                    Value = resistance20 / 1000,
                    Info = "Справочная величина"
                });
                inter.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Температурный коэффициент сопротивления, 1/С",
                    Value = Bt,
                    Info = "Справочная величина, Стандарт с. 8"
                });
                inter.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Коэффициент, учитывающий поверхностный эффект",
                    Value = Krp,
                    Info = "Справочная величина, Стандарт с. 8",
                    Format = "N2"
                });
                inter.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Коэффициент, учитывающий магнитные потери в стальном сердечнике",
                    Value = Km,
                    Info = "Справочная величина, Стандарт с. 8",
                    Format = "N2"
                });
                inter.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Температура провода, С",
                    Value = tWire,
                    Info = "Вычислена ранее",
                    Format = "N2"
                });
                inter.Subresults.Add(new CalcIntermediate()
                {
                    Name = "Ток в проводе, А",
                    Value = currentToWire,
                    Info = "Вычислена ранее (либо равна 1, если формула используется для вычисления тока)",
                    Format = "N2"
                });
            }

            // resistance20 is divided by 1000 before use. For example, resistance20 0.2, current
            // 1, Km and Krp 1, Bt 0.004 and tWire 70 give 0.0002·1.2 = 0.00024.
            var rn = (resistance20 / 1000) * currentToWire * Km * Krp * (1 + Bt * (tWire - 20));
            return rn;
        }

        /// <summary>
        /// Расчет тока (А) провода 9.53 Стандарт
        /// </summary>
        /// <param name="tempWire">температура провода - Формула 9.22</param>
        /// <param name="cond">Исходное состояние</param>
        public float CalculateWireCurrent(IWire wire, float tempWire, Condition cond)
        {
            //Поправочный коэффициент, учитывающий загрязнённость атмосферы, 
            //зависит от ее типа, по которому устанавливается соответствующая солнечная радиация в монографии [3] с.11
            float kc = 1f;
            // Выбор расчетного сочетания погодных условий по указанию заказчика
            // если месяц равен апрель, май, июнь, июль, август, сентябрь 
            float Kc_x = 1f;

            // cond must not be null, since its month, air type and weather fields are read
            // directly.
            if (Const.KMounth.ContainsKey(cond.DateCreate.Month))
            { Kc_x = Const.KMounth[cond.DateCreate.Month]; }

            //Получим угол наклона солнечных лучей относительно линии Формула 2.29
            float orientationPowerLine = 90f;

            // With the orientation fixed at 90 and the second cosine taken at π/2, the product is
            // about zero. That makes angleSun about π/2 and its sine about 1, which means full
            // solar gain.
            double angleSun = Math.Acos(Math.Cos(orientationPowerLine * Math.PI / 180) * Math.Cos(Math.PI / 2));

            ///2) Интенсивность солнечной радиации (Вт/кв.м)
            float Wp = API.WeatherCriterions.Wp(orientationPowerLine, cond.TypeAirPolution);
            //% 3) Площадь теплоотдачи провода (на 1 м длины) Формула 9.54 
            var S = Const.Pi * wire.DiameterWireEquivalent / 100;
            //4) Мощность (Вт) потерь тепла с 1 м провода Формула 9.23
            var Pv = API.Alfas.AlfaT(tempWire, cond.AirTemperature, cond.WindSpeed, cond.WindDirection, wire.DiameterWire, wire.DiameterWireEquivalent) * S * (tempWire - cond.AirTemperature);
            //5) Мощность (Вт) нагрева провода солнечной радиацией Формула 9.57
            var Pc = (Const.EConsumption * Kc_x * kc * wire.DiameterWire * Wp * (float)Math.Sin(angleSun)) / 100;
            //6) Сопротивление 1 м провода (Ом) Формула 9.55
            var Ro = wire.Resistivity20 / 1000;

            var Kp = API.Coeffs.Kp(wire);
            var Km = API.Coeffs.Km(wire);
            // Solves resistive heating = loss − solar gain for the current. If solar gain exceeds
            // the loss, Math.Sqrt returns NaN, and a zero denominator gives an infinite or NaN
            // result.
            float currentToWire_Re2 = (float)Math.Sqrt((Pv - Pc) / (Km * Kp * Ro * (1 + wire.Br(tempWire) * (tempWire - 20))));
            return currentToWire_Re2;
        }
    }
}
