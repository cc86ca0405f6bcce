using SYVIRO.Calculate.CalculatePart.Base;
using System;

namespace SYVIRO.Calculate.CalculatePart.Gammas
{
    /// <summary>
    /// Specific loads on a wire. Methods ending in n follow the norm formulas and take no
    /// countWire.
    /// </summary>
    internal class GammaCalc : IGammaCalc, IApiCalc
    {

        const float _coeffs = 0.0000625f;


        public MethodsAPI API { get; set; }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="api">Set API methods</param>
        public GammaCalc(MethodsAPI api)
        {
            API = api;
        }

        /// <summary>
        /// Gamma1
        /// </summary>
        /// <param name="massWire">Mass of wire</param>
        /// <param name="sWire">Square of van section of the wire</param>
        /// <param name="countWire">Wire count</param>
        /// <returns>Gamma1</returns>
        public float Ga1(float massWire, float sWire = 1, int countWire = 1)
        {
            // massWire=1000, sWire=100, countWire=2 gives 0.02. A zero sWire gives infinity.
            return countWire * massWire / (1000 * sWire);
        }


        /// <summary>
        /// Gamma1 by norm
        /// </summary>
        /// <param name="massWire">Mass of wire</param>
        /// <param name="sWire">Square of van section of the wire</param>
        /// <returns>Gamma1</returns>
        public float Ga1n(float massWire, float sWire)
        {
            // Unlike Ga1, scaled by Const.g and not by a wire count.
            return Const.g * massWire / (1000 * sWire);
        }

        /// <summary>
        /// Pressure1 - specific load
        /// </summary>
        /// <param name="massWire">Mass of wire</param>
        /// <param name="squareWire">Square of van section of the wire</param>
        /// <param name="countWire">Wire count</param>
        public float P1(float massWire, float squareWire, int countWire = 1)
        {
            return massWire / (1000 * squareWire);
        }

        /// <summary>
        /// Gamma2
        /// </summary>
        /// <param name="diameterWire">Diameter of wire</param>
        /// <param name="bR">Ice layer thickness</param>
        /// <param name="coeffGam">Density</param>
        /// <param name="countWire">Wire count</param>
        public float Ga2(float diameterWire, float bR, float coeffGam = 0.9f, int countWire = 1)
        {
            // Not divided by a section area, unlike Ga2n; diameterWire=2, bR=1 with defaults gives
            // 0.9*π*1*3*0.01, about 0.0848.
            return countWire * coeffGam * 3.1415927f * bR * (diameterWire + bR) * 100 * 0.0001f;
        }

        /// <summary>
        /// Gamma2 by norm
        /// </summary>
        /// <param name="diameterWire">Diameter of wire</param>
        /// <param name="bR">Ice layer thickness</param>
        /// <param name="sWire">Square of van section of the wire</param>
        public float Ga2n(float diameterWire, float bR, float sWire)
        {
            // Both inputs are scaled by 10 before squaring; 2 and 1 become 20 and 10, giving
            // (40²−20²)/4 = 300 before the factor and sWire.
            diameterWire *= 10;
            bR *= 10;
            return 27.737123f * ((diameterWire + 2 * bR) * (diameterWire + 2 * bR) - diameterWire * diameterWire) / 4f / sWire;
        }

        /// <summary>
        /// Gamma3
        /// </summary>
        /// <param name="ga1">Gamma1</param>
        /// <param name="ga2">Gamma2</param>
        /// <param name="countWire">Wire count</param>
        public float Ga3(float ga1, float ga2, int countWire = 1)
        {
            // The sum is multiplied by countWire, so ga1 and ga2 are expected per single wire, or
            // the count is applied twice.
            return countWire * (ga1 + ga2);
        }

        /// <summary>
        /// Gamma3 by norm
        /// </summary>
        /// <param name="ga1">Gamma1</param>
        /// <param name="ga2">Gamma2</param>
        public float Ga3n(float ga1, float ga2)
        {
            return ga1 + ga2;
        }

        /// <summary>
        /// Pressure3 - specific load
        /// </summary>
        /// <param name="diameterWire">Diameter of wire</param>
        /// <param name="squareWire">Square of van section of the wire</param>
        /// <param name="ga1">Gamma1</param>
        /// <param name="indexAreaWind">Index of wind region</param>
        /// <param name="countWire">Wire count</param>
        public float P3(float diameterWire, float squareWire, float ga1, int indexAreaWind, int countWire = 1)
        {
            var cx = Const.Cx.Cx1;
            // indexAreaWind must be a valid index into both Const.RegV and Const.RegIce, or the
            // lookup throws.
            var wsp = Const.RegV[indexAreaWind];
            var bR = Const.RegIce[indexAreaWind];

            // Ice thickness comes from the region table, not a parameter; only the ice term is
            // divided by squareWire, and ga1 is added as given.
            return 2.8274333f * bR * (diameterWire + bR) * 100 * 0.001f / squareWire + ga1;
        }

        /// <summary>
        /// Gamma4
        /// </summary>
        /// <param name="vWind">Wind speed</param>
        /// <param name="diameterWire">Diameter of wire</param>
        /// <param name="a">Specific weight of air</param>
        /// <param name="k">Radial wind pressure factor</param>
        /// <param name="cx">Hydrodynamic drag coefficient</param>
        /// <param name="countWire">Wire count</param>
        public float Ga4(float vWind, float diameterWire, float a, float k, float cx = -1.0f, int countWire = 1)
        {
            // Squared in place; the return uses v².
            vWind *= vWind;
            // -1 means choose cx by diameter. It is exactly representable, so the default matches;
            // any other value, including other negatives, is used as is.
            if (cx == -1.0f)
            {
                cx = diameterWire < 2 ? Const.Cx.Cx1 : Const.Cx.Cx2;
            }
            // vWind=10, diameterWire=2, a=k=1 gives 0.0000625*cx*20*100 = 0.125*cx.
            return _coeffs * countWire * a * cx * k * diameterWire * 10 * vWind;
        }

        /// <summary>
        /// Gamma4 by Norm
        /// </summary>
        /// <param name="vWind">Wind speed</param>
        /// <param name="dWind">Wind direction angle</param>
        /// <param name="diameterWire">Diameter of wire</param>
        /// <param name="squareWire">Square of van section of the wire</param>
        /// <param name="lengthSpan">Span length</param>
        public float Ga4n(float vWind, float dWind, float diameterWire, float squareWire, float lengthSpan)
        {
            // Scaled before the cd test, so 20 here corresponds to 2 in Ga4.
            diameterWire *= 10;
            var vWind1 = vWind * vWind;
            // qV of 500 or more keeps cq at 0.7; vWind=20 gives qV=250 and cq=0.88.
            var qV = vWind1 / 1.6f;
            float cq = 0.7f;
            if (qV < 200) { cq = 1.00f; }
            else if (qV < 240) { cq = 0.94f; }
            else if (qV < 280) { cq = 0.88f; }
            else if (qV < 300) { cq = 0.85f; }
            else if (qV < 320) { cq = 0.83f; }
            else if (qV < 360) { cq = 0.80f; }
            else if (qV < 400) { cq = 0.76f; }
            else if (qV < 500) { cq = 0.71f; };
            float cl = 1.00f;
            // Spans of 150 or more keep cl at 1.0.
            if (lengthSpan < 50) { cl = 1.20f; }
            else if (lengthSpan < 100) { cl = 1.10f; }
            else if (lengthSpan < 150) { cl = 1.05f; };
            float cd = 1.10f;
            if (diameterWire < 20) { cd = 1.20f; };
            // Angle in degrees; sin² gives the full value at 90° and zero at 0° or 180°.
            var sinWind = Convert.ToSingle(Math.Sin(dWind * 3.1415927f / 180));
            var sinWind2 = sinWind * sinWind;
            // Divides by 1000*squareWire here; Ga5n scales squareWire up front instead and adds a
            // 0.25 factor.
            return cl * cq * cd * diameterWire * vWind1 * sinWind2 / 1.6f / (1000 * squareWire);
        }



        /// <summary>
        /// Pressure4 -  specific load
        /// </summary>
        /// <param name="vWind">Wind speed</param>
        /// <param name="diameterWire">Diameter of wire</param>
        /// <param name="a">Radial wind pressure factor</param>
        /// <param name="k">Specific weight of air</param>
        /// <param name="cx">Hydrodynamic drag coefficient</param>
        /// <param name="countWire">Wire count</param>
        public float P4(float vWind, float diameterWire, float squareWire, float a, float k, float cx = -1, int countWire = 1)
        {
            // Resolved with Ga4's own rule before the call, so Ga4 receives an explicit cx.
            if (cx == -1.0f)
            {
                cx = diameterWire < 2 ? Const.Cx.Cx1 : Const.Cx.Cx2;
            }
            // Called through API.Gamma rather than this, so it runs on whichever instance API
            // holds.
            return API.Gamma.Ga4(vWind, diameterWire, a, k, cx) / squareWire;
        }

        /// <summary>
        /// Gamma5
        /// </summary>
        /// <param name="vWind">Wind speed</param>
        /// <param name="diameterWire">Diameter of wire</param>
        /// <param name="a">Radial wind pressure factor</param>
        /// <param name="k">Specific weight of air</param>
        /// <param name="bR">Ice layer thickness</param>
        /// <param name="cx">Hydrodynamic drag coefficient</param>
        /// <param name="countWire">Wire count</param>
        public float Ga5(float vWind, float diameterWire, float a, float k, float bR, float cx = -1, int countWire = 1)
        {
            vWind *= vWind;
            // The ternaries nest right to left: an explicit cx wins; otherwise any ice or a
            // diameter below 2 picks Cx1.
            cx = cx != -1 ? cx : diameterWire < 2 || bR > 0 ? Const.Cx.Cx1 : Const.Cx.Cx2;
            // Effective diameter is the wire plus ice on both sides; diameterWire=2, bR=1 gives 4.
            return _coeffs * countWire * a * cx * k * (diameterWire + 2 * bR) * 10 * vWind;
        }

        /// <summary>
        /// Gamma5 by norm
        /// </summary>
        /// <param name="vWind">Wind speed</param>
        /// <param name="dWind">Wind direction angle</param>
        /// <param name="diameterWire">Diameter of wire</param>
        /// <param name="squareWire">Square of van section of the wire</param>
        /// <param name="lengthSpan">Span length</param>
        /// <param name="bR">Ice layer thickness</param>
        public float Ga5n(float vWind, float dWind, float diameterWire, float squareWire, float lengthSpan, float bR)
        {
            // All scalings happen before the thresholds, so the cd test below compares the scaled
            // diameter.
            squareWire *= 1000;
            diameterWire *= 10;
            bR *= 10;
            var vWind1 = vWind * vWind;
            var qV = vWind1 / 1.6f;
            float cq = 0.7f;
            if (qV < 200) { cq = 1.00f; }
            else if (qV < 240) { cq = 0.94f; }
            else if (qV < 280) { cq = 0.88f; }
            else if (qV < 300) { cq = 0.85f; }
            else if (qV < 320) { cq = 0.83f; }
            else if (qV < 360) { cq = 0.80f; }
            else if (qV < 400) { cq = 0.76f; }
            else if (qV < 500) { cq = 0.71f; };
            float cl = 1.00f;
            if (lengthSpan < 50) { cl = 1.20f; }
            else if (lengthSpan < 100) { cl = 1.10f; }
            else if (lengthSpan < 150) { cl = 1.05f; };
            float cd = 1.10f;
            // Any ice forces cd=1.2 regardless of diameter.
            if (diameterWire < 20 || bR > 0) { cd = 1.20f; };
            var sinWind = Convert.ToSingle(Math.Sin(dWind * 3.1415927f / 180));
            var sinWind2 = sinWind * sinWind;
            var diametr = (diameterWire + 2 * bR);
            return 0.25f * cl * cq * cd * diametr * vWind1 * sinWind2 / 1.6f / squareWire;
        }

        /// <summary>
        /// Pressure5 - specific load
        /// </summary>
        /// <param name="diameterWire">Diameter of wire</param>
        /// <param name="squareWire">Square of van section of the wire</param>
        /// <param name="a">Radial wind pressure factor</param>
        /// <param name="k">Specific weight of air</param>
        /// <param name="indexAreaWind">Index of wind region</param>
        /// <param name="countWire">Wire count</param>
        public float P5(float diameterWire, float squareWire, float a, float k, int indexAreaWind, int countWire = 1)
        {
            var cx = Const.Cx.Cx1;
            var wsp = Const.RegV[indexAreaWind];
            var bR = Const.RegIce[indexAreaWind];
            // Speed and ice both come from the region table, and cx is fixed at Cx1 instead of
            // chosen by diameter.
            return _coeffs * a * cx * k * (diameterWire + 2 * bR) * 10 * wsp * wsp * 0.25f / squareWire;
        }

        /// <summary>
        /// Gamma6
        /// </summary>
        /// <param name="ga1">Gamma1</param>
        /// <param name="ga4">Gamma4</param>
        /// <param name="countWire">Wire count</param>
        public float Ga6(float ga1, float ga4, int countWire = 1)
        {
            // Root of the sum of squares; ga1=3, ga4=4 give 5 before countWire.
            ga1 *= ga1;
            ga4 *= ga4;
            return countWire * Convert.ToSingle(Math.Sqrt(ga1 + ga4));
        }

        /// <summary>
        /// Gamma6 by norm
        /// </summary>
        /// <param name="ga1">Gamma1</param>
        /// <param name="ga4">Gamma4</param>
        public float Ga6n(float ga1, float ga4)
        {
            ga1 *= ga1;
            ga4 *= ga4;
            return Convert.ToSingle(Math.Sqrt(ga1 + ga4));
        }


        /// <summary>
        /// Gamma7
        /// </summary>
        /// <param name="ga3">Gamma3</param>
        /// <param name="ga5">Gamma5</param>
        /// <param name="countWire">Wire count</param>
        public float Ga7(float ga3, float ga5, int countWire = 1)
        {
            // Same sum of squares as Ga6, taking the ice-loaded terms.
            ga3 *= ga3;
            ga5 *= ga5;
            return countWire * Convert.ToSingle(Math.Sqrt(ga3 + ga5));
        }

        /// <summary>
        /// Gamma7 by norm
        /// </summary>
        /// <param name="ga3">Gamma3</param>
        /// <param name="ga5">Gamma5</param>
        public float Ga7n(float ga3, float ga5)
        {
            ga3 *= ga3;
            ga5 *= ga5;
            return Convert.ToSingle(Math.Sqrt(ga3 + ga5));
        }

        /// <summary>
        /// Calculate Gamma with nullable parameter - it is a wildcard function
        /// </summary>
        /// <param name="squareWire">Square of van section of the wire</param>
        /// <param name="massWire">Mass of wire</param>
        /// <param name="vWind">Wind speed</param>
        /// <param name="dWind">Wind direction angle</param>
        /// <param name="lengthSpan">Span length</param>
        /// <param name="diameterWire">Diameter of wire</param>
        /// <param name="bR">Ice layer thickness</param>
        /// <returns>Gamma</returns>
        public float Ga(float squareWire, float? massWire, float? vWind, float? dWind, float? lengthSpan, float? diameterWire, float? bR)
        {


            // The seven branches are mutually exclusive, since each fixes the null state of all
            // six nullable inputs. vWind, dWind and lengthSpan must be all present or all absent.
            if (massWire != null && vWind != null && dWind != null && lengthSpan != null && diameterWire != null && bR != null)
            {
                var ga1 = Ga1n(massWire.Value, squareWire);
                var ga2 = Ga2n(diameterWire.Value, bR.Value, squareWire);
                var ga3 = Ga3n(ga1, ga2);
                var ga5 = Ga5n(vWind.Value, dWind.Value, diameterWire.Value, squareWire, lengthSpan.Value, bR.Value);
                return Ga7n(ga3, ga5);
            }

            if (massWire != null && vWind != null && dWind != null && lengthSpan != null && diameterWire != null && bR == null)
            {
                var ga1 = Ga1n(massWire.Value, squareWire);
                var ga4 = Ga4n(vWind.Value, dWind.Value, diameterWire.Value, squareWire, lengthSpan.Value);
                return Ga6n(ga1, ga4);
            }

            if (massWire == null && vWind != null && dWind != null && lengthSpan != null && diameterWire != null && bR != null)
            {
                return Ga5n(vWind.Value, dWind.Value, diameterWire.Value, squareWire, lengthSpan.Value, bR.Value);
            }

            if (massWire == null && vWind != null && dWind != null && lengthSpan != null && diameterWire != null && bR == null)
            {
                return Ga4n(vWind.Value, dWind.Value, diameterWire.Value, squareWire, lengthSpan.Value);
            }

            if (massWire != null && vWind == null && dWind == null && lengthSpan == null && diameterWire != null && bR != null)
            {
                var ga1 = Ga1n(massWire.Value, squareWire);
                var ga2 = Ga2n(diameterWire.Value, bR.Value, squareWire);
                return Ga3n(ga1, ga2);
            }

            if (massWire == null && vWind == null && dWind == null && lengthSpan == null && diameterWire != null && bR != null)
            {
                return Ga2n(diameterWire.Value, bR.Value, squareWire);
            }

            if (massWire != null && vWind == null && dWind == null && lengthSpan == null && diameterWire == null && bR == null)
            {
                return Ga1n(massWire.Value, squareWire);
            }
            // Any other pattern, such as vWind without dWind, returns 0 instead of throwing.
            return 0;
        }

        /// <summary>
        /// Chooses Gamma1, 3, 6 or 7 by whether ice and wind exceed 0.01, then multiplies by
        /// countWire and divides by squareWire.
        /// </summary>
        public float GaCalc(float vWind, float diameterWire, float massWire, float squareWire, float bGr, float lengthSpan, float coeffGam = 0.9f, int countWire = 1)
        {
            var gamma = 0f;
            // Components use countWire=1 and a unit section, so count and area are applied once,
            // at the return.
            var ga1 = API.Gamma.Ga1(massWire, 1, 1);
            var ga2 = API.Gamma.Ga2(diameterWire, bGr, coeffGam, 1);
            var ga3 = API.Gamma.Ga3(ga1, ga2, 1);

            // Any ice or a diameter below 2 selects Cx1; the same cx goes to both Ga4 and Ga5.
            var cx = Const.Cx2;
            if (bGr > 0)
            {
                cx = Const.Cx1;
            }
            else if (diameterWire < 2)
            {
                cx = Const.Cx1;
            }

            var kPr = API.Coeffs.CoeffKpr(lengthSpan);
            var aC = API.Coeffs.CoeffAlfaC(vWind);

            // Both are computed on every call, though at most one is used.
            var ga4 = API.Gamma.Ga4(vWind, diameterWire, aC, kPr, cx, 1);
            var ga5 = API.Gamma.Ga5(vWind, diameterWire, aC, kPr, bGr, cx, 1);


            // Comparisons are strict on both sides, so bGr or vWind exactly 0.01 matches no branch
            // and the result is 0.
            if (bGr < 0.01f && vWind < 0.01f)
            {
                gamma = ga1;
            }

            if (bGr > 0.01f && vWind < 0.01f)
            {
                gamma = ga3;
            }

            if (bGr < 0.01f && vWind > 0.01f)
            {
                gamma = API.Gamma.Ga6(ga1, ga4, 1);
            }

            if (bGr > 0.01f && vWind > 0.01f)
            {
                gamma = API.Gamma.Ga7(ga3, ga5, 1);
            }
            return countWire * gamma / squareWire;
        }
    }
}
