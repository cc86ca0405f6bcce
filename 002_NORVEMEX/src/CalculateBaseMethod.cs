/*
 * Computes the physics of an overhead wire span: heat balance and wire temperature, allowable
 * current, loads from weight, ice and wind, stresses, sags, and the wire's profile over ground and
 * barriers. Nested static classes split the work. Coeffs and Criterion feed Alfas, whose
 * heat-transfer coefficient drives TemperatureWire and CalculateCurrentBase. Gamma supplies loads
 * that Sigms turns into stresses through LengthEqSpan and Sags. PointsOfWire and Axes then place
 * wire and ground in one coordinate frame. No method keeps state; the only shared data are the
 * Const tables and the ISpan passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GlobalLibrary;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;
using SYVIRO.Calculate.InternalModels;
using SYVIRO.Calculate.Models;

namespace SYVIRO.Calculate
{
    internal static class CalculateBaseMethod
    {
        /// <summary>
        /// Returns a heat input that scales with diameter, which TemperatureWire adds to the Joule
        /// term: constant × month factor × altitude factor × diameter × Wp × sin(psi) / 100. The
        /// altitude factor stays 1 up to 150 and grows with log10 above it. For example, 1000 gives
        /// 0.116·3 + 0.752 = 1.1, and just above 150 it is about 1.004, so the curve joins the flat
        /// part almost without a jump.
        /// </summary>
        internal static float Rc(float maxAltitude, float diametrWire, float geogrLatitude, float orientation, ETypeAir typeAirPolution, int month)
        {
            float k_h = 1;
            if (maxAltitude > 150)
            {
                k_h = 0.116f * (float)Math.Log10(maxAltitude) + 0.752f;
            }
            // A month missing from Const.KMounth leaves the factor at 1. TemperatureWire passes
            // month 0 when the span has no condition.
            float kMounth = 1;
            if (Const.KMounth.ContainsKey(month))
            {
                kMounth = Const.KMounth[month];
            }
            // h_c and orientation are in degrees and are converted to radians for Math.Cos. psi is
            // the arccosine of the product, in radians, and only its sine enters the result.
            float h_c = 113.5f - geogrLatitude;
            float psi = (float)Math.Acos(Math.Cos(h_c * Math.PI / 180) * Math.Cos((180 - orientation) * Math.PI / 180));
            // Wp returns 0 for any type other than Sunny, Town and Polluted, so Rc is then 0 as
            // well.
            float w_p = Wp(h_c, typeAirPolution);
            return Const.EConsumption * kMounth * k_h * diametrWire * w_p * (float)Math.Sin(psi) / 100;
        }


        /// <summary>
        /// Scales the resistance at 20 degrees linearly with temperature and divides it by 1000.
        /// For example, resistance20 100, b 0.004 and tWire 70 give 0.1·(1 + 0.2) = 0.12.
        /// </summary>
        internal static float Rn(float tWire, float resistance20, float b)
        {
            return resistance20 / 1000 * (1 + b * (tWire - 20));
        }

        /// <summary>
        /// Heat removed, alfaT·f·(tWire − tAir). With f at its default of 1, alfaT 2, tWire 70 and
        /// tAir 20 give 100; a wire colder than the air gives a negative value.
        /// </summary>
        internal static float Rv(float alfaT, float tWire, float tAir, float f = 1)
        {
            return alfaT * f * (tWire - tAir);
        }

        /// <summary>
        /// Solves the balance alfaT·(tWire − tAir) = I²·Rn + Rc by fixed-point iteration,
        /// recomputing alfaT and Rn at each new temperature because both depend on it. A span
        /// without a Condition falls back to ETypeAir.Dust and month 0, and the higher end altitude
        /// feeds Rc.
        /// </summary>
        internal static float TemperatureWire(float tAir, float vWind, float directionWind, float iWire, ISpan span)
        {
            IWire wire = span.Wire;
            float rc = Rc((span.Altitude1 > span.Altitude2 ? span.Altitude1 : span.Altitude2), wire.DiameterWire, span.GeographicLatitude, span.OrientationSpan, span.Condition == null ? ETypeAir.Dust : span.Condition.TypeAirPolution, span.Condition == null ? 0 : span.Condition.DateCreate.Month);
            // Starting 5 degrees above the air and setting tWire0 one degree lower makes the first
            // difference 1, above the 0.1 tolerance, so the loop runs at least once.
            float tWire = tAir + 5;
            float tWire0 = tWire-1;
            int i = 0;
            // Stops when successive estimates differ by at most 0.1, when the estimate reaches
            // 400, or after 10000 passes. In each case the last estimate is returned as is.
            while (Math.Abs(tWire - tWire0) > 0.1 && tWire < 400 && i < 10000)
            {
                tWire0 = tWire;
                i++;
                float alfaT = Alfas.AlfaT(tWire0, tAir, vWind, directionWind, wire.DiameterWire);
                // At alfaT 0.01 or below the divisions would blow up, so the wire is taken at air
                // temperature and the next pass starts from tAir.
                if (alfaT > 0.01)
                {
                    float _Rn = Rn(tWire0, wire.Resistivity20, wire.B);
                    tWire = tAir + iWire * iWire * _Rn / alfaT + rc / alfaT;
                }
                else
                {
                    tWire = tAir;
                }
            }
            return tWire;
        }

        /// <summary>
        /// Height of support top 1 minus support top 2. For example, altitudes 100 and 120 with
        /// supports 20 and 25 give 120 − 145 = −25; the value is positive when end 1 is higher.
        /// </summary>
        internal static float DeltaHWire(float altitude1, float heightSupport1, float altitude2, float heightSupport2)
        {
            return altitude1 + heightSupport1 - altitude2 - heightSupport2;
        }

        /// <summary>
        /// Inverts the balance used by TemperatureWire: with I²·Rn = Rv − Rc, the current is
        /// sqrt((Rv − Rc)/Rn) at the given wire temperature. Condition is dereferenced, so it must
        /// be set. When Rc exceeds Rv the argument is negative and Math.Sqrt yields NaN.
        /// </summary>
        internal static float CalculateCurrentBase(ISpan span, float wireTemperature)
        {
            IWire wire = span.Wire;
            IConditionPoints condition = span.Condition;

            // The higher end altitude feeds Rc's altitude factor, as in TemperatureWire.
            float maxAltitude = span.Altitude1 > span.Altitude2 ? span.Altitude1 : span.Altitude2;

            float _Rv = Rv(Alfas.AlfaT(wireTemperature, condition.AirTemperature, condition.WindSpeed, condition.WindDirection, wire.DiameterWire), wireTemperature, condition.AirTemperature);
            float _Rc = Rc(maxAltitude, wire.DiameterWire,
                span.GeographicLatitude, span.OrientationSpan, condition.TypeAirPolution,
                condition.DateCreate.Month);
            float _Rn = Rn(wireTemperature, wire.Resistivity20, wire.B);
            return (float)Math.Sqrt((_Rv - _Rc) / _Rn);
        }

        /// <summary>
        /// Cubic polynomial in hc with its own coefficients for each air type. Other, and every
        /// value without a case (Dust among them), gives 0.
        /// </summary>
        private static float Wp(float hc, ETypeAir typeAirPolution)
        {
            switch (typeAirPolution)
            {
                case ETypeAir.Sunny: return 250.874f + 27.637f * hc - 0.3394f * hc * hc + 0.0014435f * hc * hc * hc;
                case ETypeAir.Town: return 134.282f + 26.738f * hc - 0.3134f * hc * hc + 0.0012893f * hc * hc * hc;
                case ETypeAir.Polluted: return -21.092f + 27.492f * hc - 0.318f * hc * hc + 0.001357f * hc * hc * hc;
                case ETypeAir.Other: 
                default: return 0;
            }
        }
        /// <summary>
        /// Step table over the wind direction angle: up to 20 gives 0.55, each further band of 10
        /// up to 70 raises the value, and above 70 it is 1. For example, 45 falls in the up-to-50
        /// band and gives 0.88, and negative angles give 0.55.
        /// </summary>
        private static float ConventionFromDirectionWind(float directionWind)
        {
            float convention = 0;
            if (directionWind <= 20)
            {
                convention = 0.55f;
            }
            else if (directionWind <= 30)
            {
                convention = 0.67f;
            }
            else if (directionWind <= 40)
            {
                convention = 0.78f;
            }
            else if (directionWind <= 50)
            {
                convention = 0.88f;
            }
            else if (directionWind <= 60)
            {
                convention = 0.94f;
            }
            else if (directionWind <= 70)
            {
                convention = 0.98f;
            }
            else
            {
                convention = 1;
            }
            return convention;
        }

        /// <summary>
        /// A nonzero EmergencyHeatingTemperature is used directly; only 0 selects a default from
        /// Const.PTmd. The index is 1 for UNSC, 2 for Copper, and 0 for Steel and every other type.
        /// </summary>
        internal static float GetMaxTemperatureWire(IWire wire)
        {
            float T_md = wire.EmergencyHeatingTemperature;
            if (T_md == 0)
            {
                if (wire.TypeWire == ETypeWire.UNSC)
                {
                    T_md = Const.PTmd[1];
                }
                else if (ETypeWire.Steel == wire.TypeWire)
                {
                    T_md = Const.PTmd[0];
                }
                else if (ETypeWire.Copper == wire.TypeWire)
                {
                    T_md = Const.PTmd[2];
                }
                else
                {
                    T_md = Const.PTmd[0];
                }
            }
            return T_md;
        }

        /// <summary>
        /// Splits the span into a big and a small equivalent span whose mean is the real span, so
        /// small = 2·lengthSpan − big. It starts from LengthSpanBig0 and repeatedly subtracts
        /// DeltaLengthSpan until the DeltaNumerator residual is within 1e-6, or stops after a
        /// million steps. The incoming values of the ref parameters are ignored.
        /// </summary>
        internal static void LengthEqSpan(float ga, float sigm0, float lengthSpan, float deltHWire, ref float lengthBigSpan, ref float lengthSmallSpan)
        {
            lengthBigSpan = LengthSpanBig0(lengthSpan, sigm0, deltHWire, ga);
            var iterations = 0;
            while (Math.Abs(DeltaNumerator(ga, lengthBigSpan, sigm0, lengthSpan, deltHWire)) > 0.000001 && iterations < 1000000)
            {
                float deltaLen = DeltaLengthSpan(ga, lengthBigSpan, sigm0, lengthSpan, deltHWire);
                lengthBigSpan = lengthBigSpan - deltaLen;
                iterations++;
            }
            lengthSmallSpan = 2 * lengthSpan - lengthBigSpan;
        }

        /// <summary>
        /// First guess for the big span: lengthSpan + 2·(sigm0/ga)·deltHWire/lengthSpan. For
        /// example, lengthSpan 200, sigm0/ga 1000 and deltHWire 10 give 200 + 2·1000·10/200 = 300,
        /// so the small span becomes 100. With zero height difference both spans equal lengthSpan.
        /// </summary>
        internal static float LengthSpanBig0(float lengthSpan, float sigm0, float deltHWire, float ga)
        {
            return lengthSpan + 2 * sigm0 / ga * deltHWire / lengthSpan;
        }
        /// <summary>
        /// Residual of the height condition: ArcCos for the big span's half, minus ArcCos for the
        /// small span's half, minus deltHpr·ga/sigm0. Zero means the two equivalent spans reproduce
        /// the height difference.
        /// </summary>
        private static float DeltaNumerator(float ga, float lengthBigSpan, float sigm0, float lengthSpan, float deltHpr)
        {
            return MathExtension.MathExt.ArcCos(ga * lengthBigSpan / (2 * sigm0)) - MathExtension.MathExt.ArcCos(ga * (2 * lengthSpan - lengthBigSpan) / (2 * sigm0)) -
                deltHpr * ga / sigm0;
        }
        /// <summary>
        /// Newton-style step: the residual divided by ga/(2·sigm0)·(ArcSin(big) + ArcSin(small)),
        /// which this code uses as the residual's slope with respect to the big span. The caller
        /// subtracts the step.
        /// </summary>
        private static float DeltaLengthSpan(float ga, float lengthBigSpan, float sigm0, float lengthSpan, float deltHpr)
        {
            return DeltaNumerator(ga, lengthBigSpan, sigm0, lengthSpan, deltHpr) / (ga / 2 / sigm0 * (MathExtension.MathExt.ArcSin(ga * lengthBigSpan / 2 / sigm0) + MathExtension.MathExt.ArcSin(ga * (2 * lengthSpan - lengthBigSpan) / 2 / sigm0)));
        }

        /// <summary>
        /// Force as stress times cross-section area; units follow those of the inputs.
        /// </summary>
        internal static float TractionMax(float sigmMax, float squareWire)
        {
            return sigmMax * squareWire;
        }

        internal static class Sags
        {
            /// <summary>
            /// Sag at x: a chord term that grows linearly with x in proportion to sagBig −
            /// sagSmall, plus sigm0/ga + sagSmall, minus the curve height
            /// sigm0/ga·ArcCos(x·ga/sigm0). Callers pass x from XForSag.
            /// </summary>
            internal static float MaxSagByX(float x, float lengthSpanSmall, float lengthSpan, float sagSmall, float sagBig, float ga, float sigm0)
            {
                return (2 * x + lengthSpanSmall) / 2 / lengthSpan * (sagBig - sagSmall) + sigm0 / ga + sagSmall -
                    sigm0 / ga * MathExtension.MathExt.ArcCos(x * ga / sigm0);
            }

            /// <summary>
            /// Sag over one equivalent span, using the same sigm0/ga parameter as LengthEqSpan.
            /// Callers pass either the small or the big length here.
            /// </summary>
            internal static float SagSmall(float sigm0, float ga, float lengthSpanSmall)
            {
                return sigm0 / ga * (MathExtension.MathExt.ArcCos(ga * lengthSpanSmall / 2 / sigm0) - 1);
            }

            /// <summary>
            /// Parabolic mid-span sag ga·L²/(8·sigm0). For example, ga 0.03, L 300 and sigm0 90
            /// give 0.03·90000/8/90 = 3.75. SigmaR0 calls this with a height in place of the stress
            /// to invert it.
            /// </summary>
            internal static float SagMiddle(float ga, float lengthSpan, float sigm0)
            {
                return ga * lengthSpan * lengthSpan / 8 / sigm0;
            }

            /// <summary>
            /// Offset used as x for the maximum sag. For example, span 200 with small span 100
            /// gives 50, and equal spans give 0.
            /// </summary>
            internal static float XForSag(float lengthSpan, float lengthSpanSmall)
            {
                return (lengthSpan - lengthSpanSmall) / 2;
            }
        }

        internal static class Criterion
        {
            /// <summary>
            /// Reynolds number v·d/ν. For example, v 1, d 0.02 and ν 1.5e-5 give about 1333, which
            /// puts CriterionNusselt in its middle band.
            /// </summary>
            internal static float CriterionReinolds(float v, float dWire, float nuj)
            {
                return v * dWire / nuj;
            }

            /// <summary>
            /// Grashof number g·d³·(1/(tAir + 273))·(tWire − tAir)/ν², with the air temperature
            /// turned into kelvin for the expansion term. It is negative when the wire is colder
            /// than the air.
            /// </summary>
            internal static float CriterionGrasgof(float tWire, float tAir, float dWire, float nuj)
            {
                float o_t = 1 / (tAir + 273);
                float d_p = dWire * dWire * dWire;
                float second = nuj * nuj;
                return Const.g * d_p * o_t * (tWire - tAir) / second;
            }

            /// <summary>
            /// Крейтерий Нуссельта
            /// </summary>
            /// <param name="eqRe">Эквивалентный Нуссельт (Grasgof &amp; RE)</param>
            internal static float CriterionNusselt(float re, float eqRe)
            {
                // Picks one of three bands by re but evaluates the chosen formula on eqRe. Below
                // 1000 the result is 0.437·sqrt(eqRe). From 1000 it is 0.218·eqRe^0.6, computed
                // via Exp(0.6·Log). From 200000 it is 0.0201·eqRe^0.8. Both ifs run in order, so
                // the last matching band wins.
                float nu = 0.437f * (float)Math.Sqrt(eqRe);
                //при 1000≤RE<200 000
                if (re >= 1000)
                {
                    nu = 0.218f * (float)Math.Exp(0.6f * (float)Math.Log(eqRe));
                }

                if (re >= 200000)
                {
                    nu = 0.0201f * (float)Math.Exp(0.8f * (float)(Math.Log(eqRe)));
                }

                return nu;
            }

            /// <summary>
            /// Combines forced and free convection. Above 1 degree of wind direction the result is
            /// sqrt((re·conv)² + 0.5·gr). At 1 or below it is re·conv + sqrt(|gr|), where conv is
            /// 0.55 because that angle is within the first band.
            /// </summary>
            internal static float CriterionEquialentNusselt(float gr, float re, float directionWind)
            {
                float conv = ConventionFromDirectionWind(directionWind);
                if (directionWind > 1)
                {
                    return (float)Math.Sqrt(re * conv * re * conv + 0.5f * gr);
                }
                else
                {
                    return re * conv + (float)Math.Sqrt(Math.Abs(gr));
                }
            }
        }

        internal static class Alfas
        {
            /// <summary>
            /// Heat-transfer coefficient per unit length: (alfaL + alfaK)·π·d. The radiation part
            /// comes from AlfaL, and the convection part comes from AlfaK through Reynolds, Grashof
            /// and the combined Nusselt number. Air properties are taken at air temperature only;
            /// the wire temperature enters through AlfaL and Grashof.
            /// </summary>
            internal static float AlfaT(float tWire, float tAir, float vWind, float directionWind, float dWire)
            {
                float atw = 0;
                float alfaL = AlfaL(tWire, tAir);
                //Теплопроводность воздуха
                float lyambda = Coeffs.CoeffLyambdaAir(tAir);
                //Кинематическая вязкость
                float nugaAir = Coeffs.CoeffKinematicNugaAir(tAir);
                //По формуле 2.2
                float re = Criterion.CriterionReinolds(vWind, dWire, nugaAir);
                float gr = Criterion.CriterionGrasgof(tWire, tAir, dWire, nugaAir);
                float nuWithGr = Criterion.CriterionEquialentNusselt(gr, re, directionWind);
                float nu = Criterion.CriterionNusselt(re, nuWithGr);
                float aw = AlfaK(nu, lyambda, dWire);

                float sl = alfaL * Const.Pi * dWire;

                atw = (aw * Const.Pi * dWire);

                return sl + atw;
            }

            //По формуле 2.4
            private static float AlfaL(float tWire, float tAir)
            {
                // Returns 0 when the wire is less than 0.1 degrees warmer than the air, which also
                // keeps the division by tWire − tAir away from zero.
                if (tWire < tAir + 0.1)
                {
                    return 0;
                }
                // Radiative coefficient 3.402·(T_w⁴ − T_a⁴)/(tWire − tAir), with T in kelvin
                // divided by 100. For example, tWire 50 and tAir 20 give 3.402·(108.85 − 73.70)/30
                // ≈ 3.99.
                float tTh = (273 + tWire) / 100;
                float f = tTh * tTh * tTh * tTh;

                float tOt = (273 + tAir) / 100;
                float s = tOt * tOt * tOt * tOt;

                return 3.402f * (f - s) / (tWire - tAir);
            }

            //По формуле 2.6
            private static float AlfaK(float nu, float coeffLyambdaAir, float dWire)
            {
                // Convective coefficient Nu·λ/d.
                return nu * coeffLyambdaAir / dWire;
            }
        }

        internal static class Coeffs
        {
            internal static float CoeffKinematicNugaAir(float tAir)
            {
                // ν grows linearly with air temperature: 1.328e-5 at 0 degrees and 1.328e-5·1.138
                // at 20.
                return 0.00001328f * (1 + 0.0069f * tAir);
            }
            internal static float CoeffLyambdaAir(float tAir)
            {
                // λ grows with the square root of the same factor: 0.0244 at 0 degrees and
                // 0.0244·sqrt(1.138) ≈ 0.0260 at 20.
                return 0.0244f * (float)Math.Sqrt(1 + 0.0069f * tAir);
            }

            /// <summary>
            /// Finds the first Kpr entry whose l exceeds lengthSpan. Before the first entry it
            /// returns that entry's k, from index 3 on it returns Kpr[3].k, and in between it
            /// interpolates linearly between the bracketing entries. Any span from Kpr[2].l upward
            /// therefore gets Kpr[3].k.
            /// </summary>
            internal static float CoeffKpr(float lengthSpan)
            {
                int i = 0;

                for (i = 0; i < Const.Kpr.Length; i++)
                {
                    if (lengthSpan < Const.Kpr[i].l)
                    {
                        break;
                    }
                }
                if (i == 0)
                {
                    return Const.Kpr[0].k;
                }
                else if (i >= 3)
                {
                    return Const.Kpr[3].k;
                }
                else
                {
                    return Util.Interpolation(Const.Kpr[i - 1].l, Const.Kpr[i - 1].k, Const.Kpr[i].l, Const.Kpr[i].k, lengthSpan);
                }
            }

            /// <summary>
            /// Same lookup over Const.Alfa, but the comparison uses the wind speed truncated to int
            /// while interpolation uses the exact speed. For example, 9.7 compares as 9 yet is
            /// interpolated at 9.7. Truncated speeds from Alfa[2].V upward get Alfa[3].A.
            /// </summary>
            internal static float CoeffAlfaC(float speedWind)
            {
                int i = 0;

                for (i = 0; i < Const.Alfa.Length; i++)
                {
                    if ((int)speedWind < Const.Alfa[i].V)
                    {
                        break;
                    }
                }
                if (i == 0)
                {
                    return Const.Alfa[0].A;
                }
                else if (i >= 3)
                {
                    return Const.Alfa[3].A;
                }
                else
                {
                    return Util.Interpolation(Const.Alfa[i - 1].V, Const.Alfa[i - 1].A, Const.Alfa[i].V, Const.Alfa[i].A, speedWind);
                }
            }

            /// <summary>
            /// Elastic modulus by wire type. Any type other than UNSC, Steel or Copper gets the
            /// area-weighted mix (Est + r·Eal)/(1 + r), with r the aluminium-to-steel area ratio.
            /// For example, r 6 gives (Est + 6·Eal)/7.
            /// </summary>
            internal static float CoeffEWire(IWire wire)
            {
                float e_t = 0;
                if (wire.TypeWire == ETypeWire.UNSC)
                {
                    e_t = Const.E.Eal;
                }
                else if (ETypeWire.Steel == wire.TypeWire)
                {
                    e_t = Const.E.Est;
                }
                else if (ETypeWire.Copper == wire.TypeWire)
                {
                    e_t = Const.E.Em;
                }
                else
                {
                    e_t = (Const.E.Est + (wire.SquareAluminiumRated / wire.SquareSteelRated) * Const.E.Eal) /
                        (1 + wire.SquareAluminiumRated / wire.SquareSteelRated);
                }

                return e_t;
            }

            /// <summary>
            /// Expansion coefficient by type, using the same type split as CoeffEWire. For the
            /// mixed case the values are weighted by modulus times area: (b_w2·Est +
            /// r·b_w1·Eal)/(Est + r·Eal), with r again the aluminium-to-steel area ratio.
            /// </summary>
            internal static float CoeffIncrementLengthWire(IWire wire)
            {
                float b_w1 = 0.000023f;
                float b_w2 = 0.000012f;
                float b_w3 = 0.000017f;
                float b_wTemp = 0;
                if (wire.TypeWire == ETypeWire.UNSC)
                {
                    b_wTemp = b_w1;
                }
                else if (ETypeWire.Steel == wire.TypeWire)
                {
                    b_wTemp = b_w2;
                }
                else if (ETypeWire.Copper == wire.TypeWire)
                {
                    b_wTemp = b_w3;
                }
                else
                {
                    b_wTemp = (b_w2 * Const.E.Est + (wire.SquareAluminiumRated / wire.SquareSteelRated) * b_w1 * Const.E.Eal) /
                        (Const.E.Est + wire.SquareAluminiumRated / wire.SquareSteelRated * Const.E.Eal);
                }
                return b_wTemp;
            }
        }

        internal static class Gamma
        {
            /// <summary>
            /// Mass divided by 1000 and by an area that defaults to 1, so callers that omit sWire
            /// get a per-length value. P1 computes the same expression with a required area.
            /// </summary>
            internal static float Ga1(float massWire, float sWire = 1)
            {
                return massWire / (1000 * sWire);
            }

            internal static float P1(float massWire, float squareWire)
            {
                return massWire / (1000 * squareWire);
            }

            /// <summary>
            /// Load of an ice ring of thickness bR around diameter d: coeffGam·π·bR·(d + bR)·0.1.
            /// Both bR 0 and coeffGam 0 give 0; SigmaR0 uses the latter.
            /// </summary>
            internal static float Ga2(float diameterWire, float bR, float coeffGam = 0.9f)
            {
                return coeffGam * (float)Math.PI * bR * (diameterWire + bR) * 100 * 0.001f;
            }

            internal static float Ga3(float ga1, float ga2)
            {
                return ga1 + ga2;
            }

            /// <summary>
            /// Same ice expression with the factor fixed at 0.9 and the thickness looked up in
            /// Const.RegIce by index, then divided by area and added to ga1.
            /// </summary>
            internal static float P3(float diameterWire, float squareWire, float ga1, int indexAreaWind)
            {
                float bR = Const.RegIce[indexAreaWind];
                return 0.9f * (float)Math.PI * bR * (diameterWire + bR) * 100 * 0.001f / squareWire + ga1;
            }

            /// <summary>
            /// Wind load 0.625e-4·a·cx·k·d·10·v². A cx of -1, the default, selects Cx1 below
            /// diameter 2 and Cx2 otherwise; any other cx is used as given.
            /// </summary>
            internal static float Ga4(float vWind, float diameterWire, float a, float k, float cx = -1)
            {
                vWind = vWind * vWind;
                if(cx == -1)
                {
                    cx = diameterWire < 2 ? Const.Cx.Cx1 : Const.Cx.Cx2;
                }
                return (float)0.625e-4 * a * cx * k * diameterWire * 10 * vWind;
            }

            internal static float P4(float vWind, float diameterWire, float squareWire, float a, float k, float cx = -1)
            {
                if (cx == -1)
                {
                    cx = diameterWire < 2 ? Const.Cx.Cx1 : Const.Cx.Cx2;
                }
                return Ga4(vWind, diameterWire, a, k, cx) / squareWire;
            }

            /// <summary>
            /// Wind on the iced wire uses diameter d + 2·bR. When cx is left at -1, any ice (bR
            /// &gt; 0) forces Cx1 regardless of the diameter.
            /// </summary>
            internal static float Ga5(float vWind, float diameterWire, float a, float k, float bR, float cx = -1)
            {
                vWind = vWind * vWind;
                cx = cx != -1 ? cx : diameterWire < 2 || bR > 0 ? Const.Cx.Cx1 : Const.Cx.Cx2;
                return (float)0.625e-4 * a * cx * k * (diameterWire + 2 * bR) * 10 * vWind;
            }

            /// <summary>
            /// Wind speed and ice thickness both come from Const.RegV and Const.RegIce at the same
            /// index, and cx is fixed to Cx1. The squared speed is multiplied by 0.25 before
            /// dividing by area.
            /// </summary>
            internal static float P5(float diameterWire, float squareWire, float a, float k, int indexAreaWind)
            {
                float cx = Const.Cx.Cx1;
                float vWind = Const.RegV[indexAreaWind];
                float bR = Const.RegIce[indexAreaWind];

                float res = (float)0.625e-4 * a * cx * k * (diameterWire + 2 * bR) * 10 * vWind * vWind * 0.25f / squareWire;
                return res;
            }

            /// <summary>
            /// Combines the two loads as the length of their vector sum; for example, 3 and 4 give
            /// 5. Ga7 does the same for the iced values.
            /// </summary>
            internal static float Ga6(float ga1, float ga4)
            {
                ga1 = ga1 * ga1;
                ga4 = ga4 * ga4;
                return (float)Math.Sqrt(ga1 + ga4);
            }

            internal static float Ga7(float ga3, float ga5)
            {
                ga3 = ga3 * ga3;
                ga5 = ga5 * ga5;
                float res0 = (float)Math.Sqrt(ga3 + ga5);
                return res0;
            }

            /// <summary>
            /// Picks the load case from ice thickness and wind speed around 0.01. Neither present
            /// gives ga1, ice only gives ga3, wind only gives Ga6, and both give Ga7. The result is
            /// then divided by squareWire. A value of exactly 0.01 matches no branch, so the method
            /// returns 0. All four loads are computed before the choice is made.
            /// </summary>
            internal static float Ga(float vWind, float diameterWire, float massWire, float squareWire, float bGr, float lengthSpan, float coeffGam = 0.9f)
            {
                float res = 0;
                float ga1 = Ga1(massWire);
                float ga2 = Ga2(diameterWire, bGr, coeffGam);
                float ga3 = Ga3(ga1, ga2);

                float kpr = Coeffs.CoeffKpr(lengthSpan);
                float alfa = Coeffs.CoeffAlfaC(vWind);
                float ga4 = Gamma.Ga4(vWind, diameterWire, alfa, kpr);
                float ga5 = Gamma.Ga5(vWind, diameterWire, alfa, kpr, bGr);

                if (bGr < 0.01 && vWind < 0.01)
                {
                    res = ga1;
                }
                if (bGr > 0.01 && vWind < 0.01)
                {
                    res = ga3;
                }
                if (bGr < 0.01 && vWind > 0.01)
                {
                    res = Gamma.Ga6(ga1, ga4);
                }
                if (bGr > 0.01 && vWind > 0.01)
                {
                    res = Gamma.Ga7(ga3, ga5);
                }

                return res / squareWire;
            }

            /// <summary>
            /// Same case selection and thresholds as Ga, but built on P1 instead of Ga1, with the
            /// result again divided by squareWire.
            /// </summary>
            internal static float GaCalc(float vWind, float diameterWire, float massWire, float squareWire, float bGr, float lengthSpan, float coeffGam = 0.9f)
            {
                float res = 0;
                float p1 = Gamma.P1(massWire, squareWire);
                float ga2 = Gamma.Ga2(diameterWire, bGr, coeffGam);
                float p3 = Gamma.Ga3(p1, ga2);
                float kpr = Coeffs.CoeffKpr(lengthSpan);
                float alfa = Coeffs.CoeffAlfaC(vWind);
                float ga4 = Gamma.Ga4(vWind, diameterWire, alfa, kpr);
                float ga5 = Gamma.Ga5(vWind, diameterWire, alfa, kpr, bGr);

                if (bGr < 0.01 && vWind < 0.01)
                {
                    res = p1;
                }
                if (bGr > 0.01 && vWind < 0.01)
                {
                    res = p3;
                }
                if (bGr < 0.01 && vWind > 0.01)
                {
                    res = Gamma.Ga6(p1, ga4);
                }
                if (bGr > 0.01 && vWind > 0.01)
                {
                    res = Gamma.Ga7(p3, ga5);
                }

                return res / squareWire;
            }

            /// <summary>
            /// Always includes wind, without the 0.01 thresholds. Ice thickness below 0.1 gives
            /// Ga6, otherwise Ga7, and cx is fixed to Const.Cx1 for both wind loads. The result is
            /// not divided by an area; GetSigmaBySource does that.
            /// </summary>
            internal static float GaMass(float vWind, float diameterWire, float massWire, float bGr, float lengthSpan, EWindRegion indexWind)
            {
                float ga1 = Gamma.Ga1(massWire);
                float ga2 = Gamma.Ga2(diameterWire, bGr);
                float ga3 = Gamma.Ga3(ga1, ga2);

                float cx = Const.Cx1;

                float kpr = Coeffs.CoeffKpr(lengthSpan);
                float alfa = Coeffs.CoeffAlfaC(vWind);
                float ga4 = Gamma.Ga4(vWind, diameterWire, alfa, kpr, cx);
                float ga5 = Gamma.Ga5(vWind, diameterWire, alfa, kpr, bGr, cx);

                if (bGr < 0.1)
                {
                    return Gamma.Ga6(ga1, ga4);
                }
                else
                {
                    return Gamma.Ga7(ga3, ga5);
                }
            }
        }

        internal static class Util
        {
            /// <summary>
            /// Straight-line interpolation through (x1, y1) and (x2, y2), which also extrapolates
            /// outside them. For example, (0, 10) and (10, 20) at x 5 give 15. Points closer than
            /// 0.0001 in x return y1 instead of dividing.
            /// </summary>
            internal static float Interpolation(float x1, float y1, float x2, float y2, float x)
            {
                float dy = y2 - y1;

                float dx = x2 - x1;

                if (Math.Abs(dx) > 0.0001)
                {
                    return y1 + (x - x1) * dy / (dx);
                }
                else
                {
                    return y1;
                }
            }

            internal static float CWire(float massAl, float massSt, float tWire)
            {
                // Heat capacity as the mass-weighted sum of the aluminium and steel specific
                // heats.
                return massAl * Const.Cm.Cal + massSt * Const.Cm.Cst;
            }
        }

        internal static class Axes
        {
            /// <summary>
            /// Curve height at x: parameter·ArcCos(x/parameter), with parameter = sigm/ga1. The
            /// two-argument overload takes the parameter directly.
            /// </summary>
            internal static float Yx(float x, float ga1, float sigm)
            {
                float sByBeg = Ybeg(ga1, sigm);
                return sByBeg * MathExtension.MathExt.ArcCos(x / sByBeg);
            }

            internal static float Yx(float x, float y0)
            {
                return y0 * MathExtension.MathExt.ArcCos(x / y0);
            }

            internal static float Ybeg(float ga1, float sigm)
            {
                return sigm / ga1;
            }
            

            /// <summary>
            /// Ground height under x, interpolated on a polyline. The first support sits at x =
            /// −lengthSmallSpan/2, each relief is offset from it by its Distance and Height, and
            /// the second support sits at lengthBigSpan/2. Heights are placed relative to sigm0/ga
            /// + sagBig − heightSupport1 so they compare with Yx.
            /// </summary>
            internal static float yEarth(IEnumerable<IRelief> reliefs, float x, float sagSmall, float sagBig, float lengthSmallSpan, float lengthBigSpan, float ga, float sigm0, float heightSupport1, float heightSupport2)
            {
                try
                {
                    reliefs = reliefs.OrderBy(m => m.Distance);

                    float[] height = new float[reliefs.Count() + 2];

                    float[] dist = new float[reliefs.Count() + 2];

                    float sByBeg = Ybeg(ga, sigm0);

                    height[0] = sByBeg + sagBig - heightSupport1;

                    dist[0] = -lengthSmallSpan / 2;
                    int j = 0;
                    // Fills points only up to the first one beyond x, so j stops there. For
                    // example, small span 100 with reliefs at 20 and 60 gives points at −50, −30
                    // and 10, and x 0 interpolates between −30 and 10.
                    for (; j < reliefs.Count() && x > dist[j] - 0.001; j++)
                    {
                        IRelief relief = reliefs.ElementAt(j);
                        height[j + 1] = height[0] + relief.Height;
                        dist[j + 1] = dist[0] + relief.Distance;
                    }
                    // The far support is appended only when x is past every relief. With no
                    // reliefs at all, this makes the interpolation run straight between the two
                    // supports.
                    if (reliefs.Count() == j && x > dist[j] - 0.001f)
                    {
                        height[j + 1] = sByBeg + sagSmall - heightSupport2;
                        dist[j + 1] = lengthBigSpan / 2;
                        ++j;
                    }
                    // Steps back so j and j + 1 bracket x.
                    if (j > 0)
                    {
                        j--;
                    }

                    return Util.Interpolation(dist[j], height[j], dist[j + 1], height[j + 1], x);
                }
                catch (Exception)
                {
                    throw;
                }

                return 0;
            }

            internal static float yEarthToX(IEnumerable<IRelief> reliefs, float x, float sagSmall, float sagBig, float lengthSmallSpan, float lengthBigSpan, float ga, float sigm0, float heightSupport1, float heightSupport2)
            {
                // Clearance at x: the curve height sigm0/ga·ArcCos(x·ga/sigm0) minus the yEarth
                // ground height at the same x.
                return Ybeg(ga, sigm0) * MathExtension.MathExt.ArcCos(x * ga / sigm0) - yEarth(reliefs, x, sagSmall, sagBig, lengthSmallSpan, lengthBigSpan, ga, sigm0, heightSupport1, heightSupport2);
            }

            /// <summary>
            /// Ground altitude at mid-span. With no reliefs it is the mean of the end altitudes, so
            /// 100 and 120 give 110. Otherwise the end altitudes are added as points at 0 and
            /// lengthSpan, and the nearest points on each side of the middle are interpolated.
            /// </summary>
            internal static float yEarthToMiddle(IEnumerable<IRelief> reliefs, float altitude1, float altitude2, float lengthSpan)
            {
                if (reliefs == null || reliefs.Count() == 0)
                {
                    return (altitude1 + altitude2) / 2;
                }
                float halfSpan = lengthSpan / 2;
                var realsLocal = new List<IRelief>();
                realsLocal.AddRange(reliefs);
                // Adding both ends ensures there is a point before the middle and one at or after
                // it for a positive span length, so last and first are both found.
                realsLocal.Add(new Models.Internal.Relief { Height = altitude1, Distance = (float)0, Type = ETypeRelief.Point });
                realsLocal.Add(new Models.Internal.Relief { Height = altitude2, Distance = lengthSpan, Type = ETypeRelief.Point });

                reliefs = realsLocal.OrderBy(x => x.Distance);
                var last = reliefs.LastOrDefault(x => x.Distance < halfSpan);
                var first = reliefs.FirstOrDefault(x => x.Distance >= halfSpan);
                return Util.Interpolation(last.Distance, last.Height, first.Distance, first.Height, halfSpan);
            }
        }

        internal static class Sigms
        {
            /// <summary>
            /// Solves for the stress in the new state. It first bisects CoeffA between 0.1 and
            /// 20·sigmR0 to within 0.001, keeping the half whose ends differ in sign. If F1 or F2
            /// is then near zero, that value is returned. Otherwise a two-variable Newton iteration
            /// adjusts stress and span length together until the step norm is at most 1e-4.
            /// </summary>
            internal static float SigmaR(float sigmR0, float gaMass, float tWireCalc, float ga, float tWire, float lengthSpan, float deltHWire, IWire wire)
            {
                float sigmaK = 0;
                float lengthBigSpan = 0;
                float lengthSmallSpan = 0;

                LengthEqSpan(gaMass, sigmR0, lengthSpan, deltHWire, ref lengthSmallSpan, ref lengthBigSpan);
                float cCoeff = CoeffC(sigmR0, gaMass, lengthSmallSpan, lengthBigSpan);
                float a, b;
                a = 20 * sigmR0;
                b = 0.1f;
                while(Math.Abs(a - b) > 0.001)
                {
                    sigmaK = (a + b) / 2;
                    float CoeffFirst = CoeffA(sigmaK, lengthSpan, ga, wire, tWire, tWireCalc, sigmR0, gaMass);
                    float CoeffSecond = CoeffA(b, lengthSpan, ga, wire, tWire, tWireCalc, sigmR0, gaMass);
                    // The expression is nonzero only when the product is negative, meaning CoeffA
                    // changes sign between b and the midpoint, so a moves to the midpoint.
                    // Otherwise b moves there.
                    if (Math.Abs(CoeffSecond * CoeffFirst - Math.Abs(CoeffSecond * CoeffFirst)) > 0.0000001)
                    {
                        a = sigmaK;
                    }
                    else
                    {
                        b = sigmaK;
                    }
                }
                // The span length for the second stage is re-estimated from the bisection stress
                // with LengthSpanBig0 and ga.
                lengthBigSpan = LengthSpanBig0(lengthSpan, sigmaK, deltHWire, ga);

                if (Math.Abs(F1(sigmaK, lengthBigSpan, lengthSpan, wire, sigmR0, ga, tWire, tWireCalc, cCoeff)) < 0.0001 || Math.Abs(F2(sigmaK, lengthBigSpan, ga, lengthSpan, deltHWire)) < 0.0001)
                {
                    return sigmaK;
                }
                float dSi = 1;
                float dS1 = 1;

                // Each pass solves the 2×2 linear system built from F1, F2 and their partial
                // derivatives for the stress step dSi. It then derives the length step dS1 from
                // F1's row using the updated stress. The loop has no pass limit.
                while((float)Math.Sqrt(dSi * dSi + dS1 * dS1) > 0.0001)
                {
                    dSi = ((F2(sigmaK, lengthBigSpan, ga, lengthSpan, deltHWire) - F1(sigmaK, lengthBigSpan, lengthSpan, wire, sigmR0, ga, tWire, tWireCalc, cCoeff) * df2dL1(sigmaK, lengthBigSpan, ga, lengthSpan) / df1dL1(sigmaK, ga, lengthSpan, lengthBigSpan, wire, tWire, tWireCalc
                        , sigmR0, cCoeff)) / (-df2dsi(sigmaK, lengthBigSpan, lengthSpan, ga, deltHWire) + df2dL1(sigmaK, lengthBigSpan, ga, lengthSpan) / df1dL1(sigmaK, ga, lengthSpan, lengthBigSpan, wire, tWire, tWireCalc, sigmR0, cCoeff) 
                        * df1dsi(sigmaK, lengthBigSpan, ga, deltHWire, lengthSpan)));
                    sigmaK += dSi;
                    dS1 = -(F1(sigmaK, lengthBigSpan, lengthSpan, wire, sigmR0, ga, tWire, tWireCalc, cCoeff) + df1dsi(sigmaK, lengthBigSpan, ga, deltHWire, lengthSpan) * dSi) / df1dL1(sigmaK, ga, lengthSpan, lengthBigSpan, wire, tWire, tWireCalc, sigmR0, cCoeff);
                    lengthBigSpan += dS1;
                }
                return sigmaK;
            }

            /// <summary>
            /// Stress at the lowest point plus ga times the sag; for example, 90 + 0.03·10 = 90.3.
            /// </summary>
            internal static float SigmaMax(float ga, float sigm0, float sagSmall)
            {
                return sigm0 + ga * sagSmall;
            }

            /// <summary>
            /// Length equation: the sum of the two ArcSin terms for the equivalent spans, minus the
            /// reference length c scaled by thermal growth (1 + b·Δt) and by the stress-dependent
            /// elastic terms.
            /// </summary>
            private static float F1(float sigm0, float lengthSpanSmall, float lengthSpan, IWire wire, float sigmR0, float ga, float tWire, float tWireCalc, float c)
            {
                float coeffE = Coeffs.CoeffEWire(wire);
                float coeffB = Coeffs.CoeffIncrementLengthWire(wire);
                return MathExtension.MathExt.ArcSin(ga * lengthSpanSmall / 2 / sigm0) +
                    MathExtension.MathExt.ArcSin(ga * (2 * lengthSpan - lengthSpanSmall) / 2 / sigm0) -
                    (1 + coeffB * (tWire - tWireCalc)) * (ga * c / sigm0 + ga * c / coeffE - sigmR0 * ga * c / coeffE / sigm0);
            }

            /// <summary>
            /// Same height residual as DeltaNumerator, with the stress as the first argument so the
            /// Newton step can vary it.
            /// </summary>
            private static float F2(float sigm0, float lengthSpanSmall, float ga, float lengthSpan, float deltaHWire)
            {
                return MathExtension.MathExt.ArcCos(ga * lengthSpanSmall / 2 / sigm0) - MathExtension.MathExt.ArcCos(ga * (2 * lengthSpan - lengthSpanSmall) / 2 / sigm0) -
                       ga * deltaHWire / sigm0;
            }

            private static float df1dL1(float sigm0, float ga, float lengthSpan, float lengthSpanSmall, IWire wire, float tWire, float tWireCalc, float sigmR0, float c)
            {
                float E_t = Coeffs.CoeffEWire(wire);
                float b_wTemp = Coeffs.CoeffIncrementLengthWire(wire);
                return -ga * lengthSpanSmall / 2 / sigm0 / sigm0 * MathExtension.MathExt.ArcCos(ga * lengthSpanSmall / 2 / sigm0) -
                    ga * (2 * lengthSpan - lengthSpanSmall) / 2 / sigm0 / sigm0 * MathExtension.MathExt.ArcCos(ga * (2 * lengthSpan - lengthSpanSmall) / 2 / sigm0) -

                    (1 + b_wTemp * (tWire - tWireCalc)) * (sigmR0 * ga * c / E_t / sigm0 / sigm0 - ga * c / sigm0 / sigm0);
            }

            private static float df1dsi(float sigm0, float lengthSpanSmall, float ga, float deltaHWire, float lengthSpan)
            {
                return ga * lengthSpanSmall / 2 / sigm0 / sigm0 * MathExtension.MathExt.ArcSin(ga * lengthSpanSmall / 2 / sigm0) +
                    ga * (2 * lengthSpan - lengthSpanSmall) / 2 / sigm0 / sigm0 * MathExtension.MathExt.ArcSin(ga * (2 * lengthSpan - lengthSpanSmall) / 2 / sigm0) +
                    ga * deltaHWire / sigm0 / sigm0;
            }

            private static float df2dsi(float sigm0, float lengthSpanSmall, float lengthSpan, float ga, float deltaHWire)
            {
                return ga * lengthSpanSmall / 2 / sigm0 / sigm0 * MathExtension.MathExt.ArcSin(ga * lengthSpanSmall / 2 / sigm0) +
                    ga * (2 * lengthSpan - lengthSpanSmall) / 2 / sigm0 / sigm0 * MathExtension.MathExt.ArcSin(ga * (2 * lengthSpan - lengthSpanSmall) / 2 / sigm0) +
                    ga * deltaHWire / sigm0 / sigm0;
            }
            
            private static float df2dL1(float sigm0, float lengthSpanSmall, float ga, float lengthSpan)
            {
                return ga / 2 / sigm0 * (MathExtension.MathExt.ArcSin(ga * lengthSpanSmall / 2 / sigm0) + MathExtension.MathExt.ArcSin(ga * (2 * lengthSpan - lengthSpanSmall) / 2 / sigm0));
            }

            /// <summary>
            /// State-change residual σ0 − σ − L²·E/24·(γm²/σ0² − γ²/σ²) − b·E·(tWire − tWireCalc).
            /// With equal loads, equal stresses and equal temperatures every term cancels to 0.
            /// </summary>
            private static float CoeffA(float sigmTemp, float lengthSpan, float ga, IWire wire, float tWire, float tWireCalc, float sigmR0, float gaMass)
            {
                float coeffE_t = Coeffs.CoeffEWire(wire);
                float coeffB = Coeffs.CoeffIncrementLengthWire(wire);
                var fResult = sigmR0 - sigmTemp - lengthSpan * lengthSpan * coeffE_t / 24 * (gaMass * gaMass / sigmR0 / sigmR0 - ga * ga / sigmTemp / sigmTemp) - coeffB * coeffE_t * (tWire - tWireCalc);
                return fResult;
            }

            /// <summary>
            /// Reference length c = (σ0/γ)·(ArcSin for the small half + ArcSin for the big half).
            /// It is evaluated once before the search and held fixed in F1.
            /// </summary>
            private static float CoeffC(float sigmR0, float ga, float lengthSpanSmall, float lengthSpanBig)
            {
                return (sigmR0 / ga * (MathExtension.MathExt.ArcSin(ga * lengthSpanSmall / (2 * sigmR0)) + MathExtension.MathExt.ArcSin(ga * lengthSpanBig / (2 * sigmR0))));
            }
            

            /// <summary>
            /// Builds the loads for the span's condition and the resulting stress. gam is the
            /// per-area load from Ga, gam1 is the GaMass load divided by the area, and sigmR0 is
            /// the reference stress from SigmaR0. tWireCalc is fixed at 25 in both SigmaR calls.
            /// </summary>
            internal static SigmaRResult GetSigmaBySource(float tWire, ISpan span)
            {
                SigmaRResult res = new SigmaRResult();
                //Загружаем DTO
                ICondition condition = span.Condition;
                IWire wire = span.Wire;
                float lengthSpan = span.LengthSpan;

                float deltaHWire = DeltaHWire(span.Altitude1, span.HeightSupport1,
                  span.Altitude2, span.HeightSupport2);

                float areaWire = wire.SquareAluminiumRated + wire.SquareSteelRated;
                float massWire = wire.SpecificMassAluminium + wire.SpecificMassSteel;

                float gam = Gamma.Ga(condition.WindSpeed, wire.DiameterWire, massWire, areaWire, condition.WallIce, lengthSpan);

                float gam1 = Gamma.GaMass(condition.WindSpeed, wire.DiameterWire, massWire, condition.WallIce, span.LengthSpan, span.IndexAreaDownWind) / areaWire;

                float sigmR0 = SigmaR0(span, deltaHWire);

                // When ice is present (wall thickness and specific weight both above 0.001), the
                // air temperature is used as the state temperature; otherwise the supplied wire
                // temperature is used.
                if (condition.WallIce > 0.001 && condition.SpecificWeightIce > 0.001)
                {
                    res.SigmR = SigmaR(sigmR0, gam1, 25, gam, condition.AirTemperature, lengthSpan, deltaHWire, wire);
                }
                else
                {
                    res.SigmR = SigmaR(sigmR0, gam1, 25, gam, tWire, lengthSpan, deltaHWire, wire);
                }

                res.Ga = gam;
                res.GaMas = gam1;
                return res;
            }

            internal static float SigmaR0(ISpan span, float deltHWire)
            {
                // Target mid-span height: the mean of the two support tops, minus the ground at
                // mid-span from yEarthToMiddle, minus the Height of the first building point.
                float teoraticHeightMiddleWire = (span.Altitude1 + span.HeightSupport1 + span.Altitude2 + span.HeightSupport2) / 2 - Axes.yEarthToMiddle(span.Reliefs, span.Altitude1, span.Altitude2, span.LengthSpan) - span.Condition.PointsBuildingSpan.FirstOrDefault().Height;
               
                IWire wire = span.Wire;
                IConditionPoints condition = span.Condition;
                float k_pr = Coeffs.CoeffKpr(span.LengthSpan);
                float alphaHand = Coeffs.CoeffAlfaC(Const.RegV[span.IndexAreaDownWind.ToInt()]);
                float areaWire = wire.SquareAluminiumRated + wire.SquareSteelRated;
                float massWire = wire.SpecificMassAluminium + wire.SpecificMassSteel;
                float p1 = Gamma.P1(massWire, areaWire);

                float cx = Const.Cx.Cx1;
                float p4 = Gamma.P4(condition.WindSpeed, wire.DiameterWire,  areaWire, alphaHand, k_pr, cx);
                float gam0 = Gamma.Ga(condition.WindSpeed, wire.DiameterWire, massWire, areaWire, 0, span.LengthSpan, 0);
                // Passing the height where SagMiddle expects a stress inverts it: (p1 +
                // p4)·L²/(8·h) is the stress whose parabolic sag equals h. For example,
                // 0.03·90000/(8·10) = 33.75; this seeds the search.
                float sigmaRTemp = Sags.SagMiddle(p1 + p4, span.LengthSpan, teoraticHeightMiddleWire);
                float cTemp = 0;
                float stepSigm = 0.1f;

                float sigmaTemp = 0;
                const int sagMax = 1000;
                float lengthBigSpan = 0;
                float lengthSmallSpan = 0;
                // Adjusts the stress in steps until the computed sag cTemp is within 0.001 of the
                // target height, or until the stress reaches 1000; sagMax bounds the stress, not
                // the sag.
                while (Math.Abs(cTemp - teoraticHeightMiddleWire) > 0.001f && sigmaRTemp < sagMax)
                {
                    CalculateBaseMethod.LengthEqSpan(gam0, sigmaRTemp, span.LengthSpan, deltHWire, ref lengthSmallSpan, ref lengthBigSpan);
                    float sagA = Sags.SagSmall(sigmaRTemp, gam0, lengthSmallSpan);
                    float sagB = Sags.SagSmall(sigmaRTemp, gam0, lengthBigSpan);
                    cTemp = Sags.MaxSagByX((span.LengthSpan - lengthSmallSpan) / 2,
                        lengthSmallSpan, span.LengthSpan, sagA, sagB, gam0, sigmaRTemp);
                    float stepPrev = stepSigm;

                    // When cTemp exceeds the target the stress is stepped up, otherwise down. Each
                    // reversal divides the step by 10 (0.1, then 0.01, and so on), narrowing the
                    // search around the target.
                    if (cTemp > teoraticHeightMiddleWire)
                    {
                        stepSigm = Math.Abs(stepSigm);
                    }
                    else
                    {
                        stepSigm = -Math.Abs(stepSigm);
                    }

                    if (stepSigm * stepPrev < 0)
                    {
                        stepSigm /= 10;
                    }

                    sigmaRTemp += stepSigm;
                }
                // Load with no wind, no ice and coeffGam 0, that is, the bare weight per area,
                // used for the final state.
                var gaTemp = CalculateBaseMethod.Gamma.Ga(0, wire.DiameterWire, massWire, areaWire, 0, span.LengthSpan, 0);
                float tWireTemp = 0;
                // The wire temperature is used only when it is positive and above the air
                // temperature; otherwise the air temperature is used. The chosen value is passed
                // as tWireCalc, with 25 as the state temperature.
                if (condition.WireTemperature > 0 && condition.WireTemperature > condition.AirTemperature)
                {
                    tWireTemp = condition.WireTemperature;
                }
                else
                {
                    tWireTemp = condition.AirTemperature;
                }
                sigmaTemp = SigmaR(sigmaRTemp, gam0, tWireTemp, gaTemp, 25, span.LengthSpan, deltHWire, wire);
                
                return sigmaTemp;
            }
        }

        internal static class PointsOfWire
        {
            /// <summary>
            /// Builds the wire profile and the mid-span figures. Sags passed as 0 are treated as
            /// not given and recomputed. It samples 101 points spaced lengthSpan/100 apart,
            /// starting at −lengthBigSpan/2 and shifted by |xBegin| so X starts at 0; each y is Yx
            /// minus y0.
            /// </summary>
            internal static WirePoints GetAllPoints(IEnumerable<IRelief> reliefs, float sigm0, float ga, float lengthSpan, float lengthSmallSpan, float lengthBigSpan, float deltaHWire, float altitude1, float heightSupport1, float altitude2, float heightSupport2, float sagSmall = 0, float sagBig = 0, float maxSag = 0)
            {
                //Список всех точек
                WirePoints wirePoints = new WirePoints();

                float y0 = 0;

                if (sagSmall == 0)
                {
                    sagSmall = Sags.SagSmall(sigm0, ga, lengthSmallSpan);
                }
                if (sagBig == 0)
                {
                    sagBig = Sags.SagSmall(sigm0, ga, lengthBigSpan);
                }
                float x = Sags.XForSag(lengthSpan, lengthSmallSpan);
                if (maxSag == 0)
                {
                    maxSag = Sags.MaxSagByX(x, lengthSmallSpan, lengthSpan, sagSmall, sagBig, ga, sigm0);
                }
                float dl = lengthSpan / 100;
                
                float xBegin = -lengthBigSpan / 2;

                float x0 = Math.Abs(xBegin);

                // y0 is taken from the big-span sag when end 1 is higher, otherwise from the
                // small-span sag.
                if(altitude1 > altitude2)
                {
                    y0 = sigm0 / ga + sagBig - heightSupport2;
                }
                else
                {
                    y0 = sigm0 / ga + sagSmall - heightSupport1;
                }

                // .Result blocks until every point is computed.
                wirePoints.Points = GetPointsOfWire(sigm0, dl, ga, y0, x0, xBegin).Result;


                float lowestAltitudeHeightSupport = 0;
                float hieghestAltitudeHeightSupport = 0;

                // Heights are taken relative to the lower end altitude; for example, altitudes 100
                // and 120 give 0 and 20.
                if(altitude1 > altitude2)
                {
                    lowestAltitudeHeightSupport = altitude1 - altitude2;
                    hieghestAltitudeHeightSupport = 0;
                }
                else
                {
                    lowestAltitudeHeightSupport = 0;
                    hieghestAltitudeHeightSupport = altitude2 - altitude1;
                }

                // Mid-height of the straight line between the support tops. For example, altitudes
                // 100 and 120 with both supports 20 give 20 + (20 + 20 − 20)·0.5 = 30.
                float teoreticMidYPosition = lowestAltitudeHeightSupport + heightSupport1 + (hieghestAltitudeHeightSupport + heightSupport2 - lowestAltitudeHeightSupport - heightSupport1) * 0.5f;

                float pullMidYPosition = Axes.yEarthToMiddle(reliefs, altitude1, altitude2, lengthSpan);

                wirePoints.MidPointTeoreticWire = new Models.Internal.PointF(lengthSpan / 2, teoreticMidYPosition);

                // The wire's mid-point lies maxSag below the straight line; LengthToEarth
                // subtracts the mid-span ground altitude from that point.
                wirePoints.MidPointWire = new Models.Internal.PointF(lengthSpan / 2, teoreticMidYPosition - maxSag);

                wirePoints.MidEarthPoint = new Models.Internal.PointF(lengthSpan / 2, teoreticMidYPosition - maxSag + pullMidYPosition);

                wirePoints.LengthToEarth = teoreticMidYPosition - maxSag - pullMidYPosition;

                return wirePoints;
            }

            /// <summary>
            /// Points are awaited one at a time, so they are produced in order of x. The final sort
            /// by X reorders them only if the X values are not increasing.
            /// </summary>
            internal static async Task<IEnumerable<Models.Internal.PointF>> GetPointsOfWire(float sigm0, float dl, float ga, float y0, float x0, float x)
            {
                List<Models.Internal.PointF> result = new List<Models.Internal.PointF>();
                for (int j = 0; j < 101; j++)
                {
                    
                    result.Add(await GetPointOfWire(sigm0, x, ga, y0, x0));
                    x += dl;
                }
                result = result.OrderBy(p => p.X).ToList();
                return result;
            }

            /// <summary>
            /// Keeps one entry per barrier ID; when IDs repeat, the later barrier's value
            /// overwrites the earlier one.
            /// </summary>
            internal static Dictionary<Guid, float> GetDistanceToBarriers(IEnumerable<IBarrier> barriers, IEnumerable<IRelief> reliefs, float sagSmall, float sagBig, float lengthSmallSpan, float lengthBigSpan, float ga, float sigm0, float heightSupport1, float heightSupport2)
            {
                Dictionary<Guid, float> result = new Dictionary<Guid, float>();
                foreach (var barrier in barriers)
                {
                    if (!result.ContainsKey(barrier.ID))
                    {
                        result.Add(barrier.ID, 0);
                    }
                    result[barrier.ID] = GetDistanceToBarriers(barrier, reliefs, sagSmall, sagBig, lengthSmallSpan, lengthBigSpan, ga, sigm0, heightSupport1, heightSupport2);
                }
                return result;
            }

            internal static float GetDistanceToBarriers(IBarrier barrier, IEnumerable<IRelief> reliefs, float sagSmall, float sagBig, float lengthSmallSpan, float lengthBigSpan, float ga, float sigm0, float heightSupport1, float heightSupport2)
            {
                // Barrier distances are measured from the first support, so subtracting half the
                // small span moves them into the yEarth frame, where that support sits at
                // −lengthSmallSpan/2.
                var barrierInSpan = barrier.Distance - lengthSmallSpan / 2;
                return HeightBarrierToWire(reliefs, barrierInSpan, sagSmall, sagBig, lengthSmallSpan,lengthBigSpan, ga, sigm0, heightSupport1, heightSupport2, barrier.Height);
            }

            /// <summary>
            /// Computes one point inside Task.Run; X is shifted by x0 and Y is lowered by y0.
            /// </summary>
            private static async Task<Models.Internal.PointF> GetPointOfWire(float sigm, float x, float g, float y0, float x0)
            {
                return await Task.Run(() =>
                {
                    float y = Axes.Yx(x, g, sigm) - y0;
                    return new Models.Internal.PointF(x + x0, y);
                });
            }

            /// <summary>
            /// Wire-to-ground clearance at x minus the barrier height; a negative value means the
            /// barrier reaches above the wire.
            /// </summary>
            private static float HeightBarrierToWire(IEnumerable<IRelief> reliefs, float x, float sagSmall, float sagBig, float lengthSmallSpan, float lengthBigSpan, float ga, float sigm0, float heightSupport1, float heightSupport2, float barrierHeight)
            {
                return Axes.yEarthToX(reliefs, x, sagSmall, sagBig, lengthSmallSpan, lengthBigSpan, ga, sigm0, heightSupport1, heightSupport2) - barrierHeight;
            }
        }
    }
}
