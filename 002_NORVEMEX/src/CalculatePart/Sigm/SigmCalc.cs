/*
 * Solves for the wire's stress in a span under a given temperature and load, and supplies the
 * equations and derivatives those solvers share. SigmaR brackets a root of the state-equation
 * residual CoeffA by bisection. It then refines stress and the big equivalent span together with a
 * two-variable Newton iteration on F1 and F2, using df1dL1, df1dsi, df2dL1 and df2dsi as the
 * Jacobian. Sigma0n runs the same Newton system in double precision and falls back to the cubic
 * solved by Sigma0p. SigmaR0 and GetSigmaTwoPoint derive a stress from span geometry and the
 * condition's points.
 */
using GlobalLibrary;
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.MathExtension;
using System;
using System.Linq;

namespace SYVIRO.Calculate.CalculatePart.Sigm
{
    class SigmCalc : ISigmCalc,
        IApiCalc
    {
       
        public MethodsAPI API { get ; set ; }

        public SigmCalc(MethodsAPI api)
        {
            API = api;
        }

        /// <summary>
        /// Определяем натяжение провода при заданной температуре и нагрузке
        /// </summary>
        /// <param name="sigmR0">"Напряжение провода при расчетной температуре без ветра и гололеда"</param>
        /// <param name="gaMass">Удельная нагрузка провода от массы провода</param>
        /// <param name="tWireCalc">Расчетная температура провода</param>
        /// <param name="ga">Удельная нагрузка провода</param>
        /// <param name="tWire">Температура рассматриваемого режима</param>
        /// <param name="lengthSpan">Длина пролета</param>
        /// <param name="deltHWire">Разница высот подвеса провода в пролете</param>
        public float SigmaR(
            float sigmR0,
            float gaMass,
            float tWireCalc,
            float ga, 
            float tWire,
            float lengthSpan,
            float deltHWire,
            IWire wire
        )
        {
            // eps is the tolerance for both loops: the width of the bisection interval and the
            // size of the Newton stress step.
            float sigmvM = 0,sigmvP,sigmvL,eps = 0.001f, KF, sR;

            float lengthSpanBig = 0, lengthSpanSmall = 0;
            // The equivalent span at the reference load and stress fixes C, which makes F1 zero at
            // the reference state.
            API.LengthSpans.LengthEqSpan(gaMass, sigmR0, lengthSpan, deltHWire, ref lengthSpanBig, ref lengthSpanSmall);

            float C = API.Sigms.CoeffC(sigmR0, gaMass, lengthSpanBig, lengthSpan);

            // Bisection bracket for CoeffA runs from 0.1 up to 20 * sigmR0, and A_l holds CoeffA
            // at the lower end. If the bracket has no sign change, the lower bound simply climbs
            // toward the upper one.
            sR = 0.1f;
            sigmvL = 20 * sigmR0;
            float A_l = API.Sigms.CoeffA(sR, lengthSpan, ga, wire, tWire, tWireCalc, sigmR0, gaMass);
            float A;
            DateTime s = DateTime.Now;
            while (Math.Abs(sigmvL - sR) > eps)
            {

                // The half whose ends differ in sign is kept: a midpoint value with the same sign
                // as the lower end moves the lower bound up. Example: sigmR0 10 gives a width of
                // 199.9, which needs 18 halvings to fall below eps.
                sigmvM = (sigmvL + sR) / 2f;
                A = API.Sigms.CoeffA(sigmvM, lengthSpan, ga, wire, tWire, tWireCalc, sigmR0, gaMass);

                if (A * A_l > 0)
                {
                    sR = sigmvM;
                    A_l = A;
                }
                else
                    sigmvL = sigmvM;
                // A 100 ms wall-clock limit stops the search early and leaves the last midpoint,
                // so the precision reached depends on machine speed.
                TimeSpan ts = DateTime.Now - s;
                if (ts.TotalMilliseconds > 100)
                    break;
            }
            string str = $"S0R={sigmR0}; Tpr={tWire}; S01={sigmvM};";

            // The starting L1 for Newton comes from LengthSpanBig0 at the bisection stress, and
            // sigmvP keeps that stress as the fallback result.
            float lengthSpanSmall1 = API.LengthSpans.LengthSpanBig0(lengthSpan, sigmvM, deltHWire, ga);

            sigmvP = sigmvM;
            float deltaSigmaR = 1, deltaLength = 1;
            s = DateTime.Now;
            while (Math.Abs(deltaSigmaR) > eps)
            {
                // Newton step for F1 = 0 and F2 = 0 in the unknowns stress and L1. The 2x2 linear
                // system is solved by elimination: first the stress change, then the L1 change
                // from F1's row. Only the stress step is tested against eps.
                deltaSigmaR = (API.Sigms.F2(sigmvM, lengthSpanSmall1, ga, lengthSpan, deltHWire) -
                    API.Sigms.F1(sigmvM, lengthSpanSmall1, lengthSpan, wire, sigmR0, ga, tWire, tWireCalc, C) *
                    API.Sigms.df2dL1(sigmvM, lengthSpanSmall1, ga, lengthSpan) / API.Sigms.df1dL1(sigmvM, lengthSpanSmall1, ga, lengthSpan)) / (-API.Sigms.df2dsi(sigmvM, lengthSpanSmall1, lengthSpan, ga, deltHWire) +
                    API.Sigms.df2dL1(sigmvM, lengthSpanSmall1, ga, lengthSpan) / API.Sigms.df1dL1(sigmvM, lengthSpanSmall1, ga, lengthSpan) * API.Sigms.df1dsi(sigmvM, ga, lengthSpan, lengthSpanSmall1, wire, tWire, tWireCalc, sigmR0, C));
                deltaLength = -(API.Sigms.F1(sigmvM, lengthSpanSmall1, lengthSpan, wire, sigmR0, ga, tWire, tWireCalc, C) + API.Sigms.df1dsi(sigmvM, ga, lengthSpan, lengthSpanSmall1, wire, tWire, tWireCalc, sigmR0, C) * deltaSigmaR) /
                    API.Sigms.df1dL1(sigmvM, lengthSpanSmall1, ga, lengthSpan);
                sigmvM = sigmvM + deltaSigmaR;
                lengthSpanSmall1 = lengthSpanSmall1 + deltaLength;
                // A NaN or infinite stress, or running past 100 ms, discards the Newton progress
                // and returns the bisection result instead.
                if (float.IsInfinity(sigmvM) || float.IsNaN(sigmvM))
                {
                    sigmvM = sigmvP;
                    break;
                }

                TimeSpan ts = DateTime.Now - s;
                if (ts.TotalMilliseconds > 100)
                {
                    sigmvM = sigmvP;
                    break;
                }


            }
            return sigmvM;
        }

        /// <summary>
        /// Напряженность провода при наибольшей нагрузке
        /// </summary>
        /// <param name="sigm0">напряжение провода без ветра и гололеда</param>
        /// <param name="sagSmall">Длина эквивалентного пролета меньшего</param>
        public float SigmaMax(float ga, float sigm0, float sagSmall)
        {
            // Adds ga times the sagSmall argument to sigm0; for example, 10 + 0.01 * 5 = 10.05.
            return sigm0 + ga * sagSmall;
        }

        /// <summary>
        /// Натяжение провода при расчетной тмпературе и нагрузке в точке смены расчетной температуры, болщий пролёт
        /// </summary>
        public float F1(float sigm0, float lengthSpanBig,  float lengthSpan, IWire wire, float sigmR0,float ga, float tWire, float tWireCalc, float c)
        {
            // Length-balance residual: the two sinh terms minus ga * c / sigm0, scaled by (1 +
            // IncLengthWire * temperature change) and (1 + (sigm0 - sigmR0) / E). With c from
            // CoeffC at the reference stress and load, and no temperature change, F1 is 0 at sigm0
            // = sigmR0.
            float E = API.Coeffs.CoeffEWire(wire);
            float IncLengthWire = API.Coeffs.CoeffIncrementLengthWire(wire);
            return Convert.ToSingle(Math.Sinh(ga * lengthSpanBig / 2 / sigm0)) +
                Convert.ToSingle(Math.Sinh(ga * (2 * lengthSpan-lengthSpanBig) / 2 / sigm0)) -
                ga * c / sigm0 * (1 + IncLengthWire * (tWire - tWireCalc)) * (1 + 1 / E * (sigm0 - sigmR0));
        }

        /// <summary>
        /// Натяжение провода при расчетной температуре и расчетной нагрузке в точке смены расчетной температуры, меньший пролет
        /// </summary>
        public float F2(float sigm0, float lengthSpanBig, float ga, float lengthSpan, float deltaHWire)
        {
            // Height-balance residual: the difference of two cosh terms minus ga * deltaHWire /
            // sigm0. With deltaHWire = 0 it is zero when L1 equals lengthSpan, because both
            // arguments then coincide.
            return Convert.ToSingle(Math.Cosh(ga * lengthSpanBig / 2 / sigm0)) -
                Convert.ToSingle(Math.Cosh(ga * (2 * lengthSpan-lengthSpanBig) / 2 / sigm0)) -
                ga * deltaHWire / sigm0;
        }

        /// <summary>
        /// Derivative of F1's sinh terms with respect to L1. It is zero at L1 = lengthSpan, and
        /// both Newton loops divide by it.
        /// </summary>
        public float df1dL1(float sigm0, float lengthSpanBig, float ga, float lengthSpan)
        {
            return ga / 2 / sigm0 * (Convert.ToSingle(Math.Cosh(ga * lengthSpanBig / 2 / sigm0)) -
                Convert.ToSingle(Math.Cosh(ga * (2 * lengthSpan - lengthSpanBig) / 2 / sigm0)));
        }

        /// <summary>
        /// Derivative of F1 with respect to stress, forming one entry of the stress column of the
        /// Newton Jacobian.
        /// </summary>
        public float df1dsi(float sigm0, float ga, float lengthSpan, float lengthSpanBig, 
            IWire wire,  float tWire, float tWireCalc, float sigmR0, float c)
        {
            float E = API.Coeffs.CoeffEWire(wire);
            float IncLengthWire = API.Coeffs.CoeffIncrementLengthWire(wire);
            return -ga * lengthSpanBig / 2 / sigm0 / sigm0 * Convert.ToSingle(Math.Cosh(ga * lengthSpanBig / 2 / sigm0)) -
                ga * (2 * lengthSpan - lengthSpanBig) / 2 / sigm0 / sigm0 * Convert.ToSingle(Math.Cosh(ga * (2 * lengthSpan - lengthSpanBig) / 2 / sigm0)) +
                (1 + IncLengthWire * (tWire - tWireCalc)) * (c * ga * (1 - sigmR0 / E)) / sigm0 / sigm0;
        }

        /// <summary>
        /// Derivative of F2 with respect to stress, forming the other entry of the stress column of
        /// the Jacobian.
        /// </summary>
        public float df2dsi(float sigm0, float lengthSpanBig, float lengthSpan, float ga, float deltaHWire)
        {
            return -ga * lengthSpanBig / 2 / sigm0 / sigm0 * Convert.ToSingle(Math.Sinh(ga * lengthSpanBig / 2 / sigm0)) +
                ga * (2 * lengthSpan - lengthSpanBig) / 2 / sigm0 / sigm0 * Convert.ToSingle(Math.Sinh(ga * (2 * lengthSpan - lengthSpanBig) / 2 / sigm0)) +
                ga * deltaHWire / sigm0 / sigm0;
        }

        /// <summary>
        /// Derivative of F2 with respect to L1: the derivatives of both cosh terms add, because the
        /// second argument decreases as L1 grows.
        /// </summary>
        public float df2dL1(float sigm0, float lengthSpanBig, float ga, float lengthSpan)
        {
            return ga / 2 / sigm0 * (Convert.ToSingle(Math.Sinh(ga * lengthSpanBig / 2 / sigm0)) +
                Convert.ToSingle(Math.Sinh(ga * (2 * lengthSpan - lengthSpanBig) / 2 / sigm0)));
        }
     
        /// <summary>
        /// Residual between the reference state (sigmR0, gaMass, tWireCalc) and the trial state
        /// (sigmTemp, ga, tWire): stress difference, minus L^2 * E / 24 times the change in (load /
        /// stress)^2, minus IncLengthWire * E * temperature change. It is zero when both states
        /// match, and sigmTemp = 0 divides by zero.
        /// </summary>
        public float CoeffA(float sigmTemp, float lengthSpan, float ga, IWire wire, float tWire, float tWireCalc, float sigmR0, float gaMass)
        {
            float E = API.Coeffs.CoeffEWire(wire);
            float IncLengthWire = API.Coeffs.CoeffIncrementLengthWire(wire);
            return sigmR0 - sigmTemp -
                                    (lengthSpan * lengthSpan) * E / 24 *
                                    ((gaMass * gaMass) / (sigmR0 * sigmR0) - (ga * ga) / (sigmTemp * sigmTemp)) -
                                    IncLengthWire * E * (tWire - tWireCalc);
        }

        /// <summary>
        /// Sum of the two sinh terms scaled by sigmR0 / gaR; passed to F1 as c, it makes F1 vanish
        /// at the reference state.
        /// </summary>
        public float CoeffC(float sigmR0, float gaR, float lengthSpanBigR, float lengthSpan)
        {
            return sigmR0 / gaR * (Convert.ToSingle(Math.Sinh(gaR * lengthSpanBigR / 2 / sigmR0)) +
                Convert.ToSingle(Math.Sinh(gaR * (2 * lengthSpan - lengthSpanBigR) / 2 / sigmR0)));
        }

        public float SigmaR0(ISpan span)
        {
            // H1Min is the chord midpoint height minus the mid-span ground and the first condition
            // point's height, which is the room left for sag. A negative value stops the
            // calculation with an exception.
            float deltaHWire =  API.Wires.DeltaHWire(span.Altitude1, span.HeightSupport1, span.Altitude2, span.HeightSupport2);
            float H1Min = (span.Altitude1 + span.HeightSupport1 + span.Altitude2 + span.HeightSupport2) / 2
                - API.Axes.yEarthMiddle(span.Reliefs, span.Altitude1, span.Altitude2, span.LengthSpan) - span.Condition.PointsBuildingSpan.FirstOrDefault().Height;
           
            if (H1Min < 0)
            {
                throw new Exception("Ошибка в исходных данных: высота провода в середине пролета выше прямой между точками подвеса, пролет " + span.NumberSupport1 + "-" + span.NumberSupport2);
            }
            IWire wire = span.Wire;
            float kPr = API.Coeffs.CoeffKpr(span.LengthSpan);
            float kW = API.Coeffs.CoeffAlfaC(Const.RegV[span.IndexAreaDownWind.ToInt(0)]);
            float squareWire = wire.SquareAluminiumRated + wire.SquareSteelRated;
            float specificMassWire =  wire.SpecificMassAluminium + wire.SpecificMassSteel;     
            float gaMass;
            // With wind, the weight load ga1 and the wind load ga4 are combined by Ga6n; otherwise
            // only the weight load is used.
            if (span.Condition.WindSpeed > 0)
            {
                float ga1 = API.Gamma.Ga1n(specificMassWire, squareWire);
                float ga4 = API.Gamma.Ga4n(span.Condition.WindSpeed, span.Condition.WindDirection, span.Wire.DiameterWire, squareWire, span.LengthSpan);
                gaMass = API.Gamma.Ga6n(ga1, ga4);
            }
            else
                gaMass = API.Gamma.Ga1n(specificMassWire, squareWire);
            // Stress whose parabolic sag equals H1Min; for example, gaMass 0.0035, span 200 and
            // H1Min 10 give 0.0035 * 40000 / 80 = 1.75.
            return API.Sags.SagMiddle(gaMass, span.LengthSpan, H1Min);
        }
        public float Sigma0p(float sigm0R, float ga, float gaR, float deltaH, float tWire, float tWireR, ISpan span)
        {
            IWire wire = span.Wire;
            float lengthSpan = span.LengthSpan;
            float E = API.Coeffs.CoeffEWire(wire);
            float IncLengthWire = API.Coeffs.CoeffIncrementLengthWire(wire);
            // cosR is the cosine of the chord slope deltaH / lengthSpan; it enters the load terms
            // cubed and the temperature term once.
            float cosR = Convert.ToSingle(Math.Cos(Convert.ToSingle(Math.Atan(deltaH / lengthSpan))));

            // d1 and d2 are the coefficients of the state equation result^2 * (result - d1) = d2
            // for the unknown stress.
            float d1 = sigm0R - E * gaR * gaR * lengthSpan * lengthSpan / 24 / sigm0R/sigm0R * cosR*cosR* cosR  +
                IncLengthWire * E * (tWireR - tWire) * cosR;
            float d2 = E * ga * ga * lengthSpan * lengthSpan / 24 * cosR * cosR * cosR;
            float result = 0;
            // The starting guess uses one closed form for d1 > 0 and another for d1 <= 0.
            if (d1 > 0)
                result = 1.02f * Convert.ToSingle(Math.Sqrt(Math.Pow(d2, 0.66666666f) + d1*d1));
            else
                result = 1.035f * Convert.ToSingle(Math.Sqrt(d2 / (Math.Pow(d2, 0.33333334f) + d1)));
            // Three Newton steps on result^3 - d1 * result^2 - d2 = 0: result - f / f' with f' = 3
            // * result^2 - 2 * d1 * result simplifies to the expression below. The count is fixed,
            // so accuracy depends on the starting guess.
            for (int i = 0; i < 3; i++)
            {
                result = (result * result * (2 * result - d1) + d2) / (result * (3 * result - 2 * d1));
            }
            return result;
        }
        public float Sigma0n(float sigm0R, float ga, float gaR, float deltaH, float tWire, float tWireR, ISpan span)
        {
            IWire wire = span.Wire;
            float lengthSpan = span.LengthSpan;
            float lengthSpanBig=0;
            float lengthSpanSmall=0;

            // The reference equivalent span and C are computed in double from the reference stress
            // and the load gaR, using the same formula as CoeffC.
            API.LengthSpans.LengthEqSpan( gaR, sigm0R, lengthSpan, deltaH, ref lengthSpanBig, ref lengthSpanSmall);
            double eps = 0.001;
            double C = sigm0R / gaR * (Math.Sinh(gaR * lengthSpanBig / 2.0 / sigm0R) + Math.Sinh(gaR * (2.0 * lengthSpan - lengthSpanBig) / 2.0 / sigm0R));
            double sigmTemp = sigm0R;
            double lenghtBigTemp = lengthSpanBig;
            double deltaSigma = 0, deltaLen = 0;
            int counter = 0;
            // Same elimination as SigmaR's Newton step, started at the reference stress and span,
            // calling this instance's F1, F2 and derivatives directly instead of through API.
            do
            {
                deltaSigma = (F2(Convert.ToSingle(sigmTemp),Convert.ToSingle(lenghtBigTemp), ga, lengthSpan,deltaH)- F1(Convert.ToSingle(sigmTemp), Convert.ToSingle(lenghtBigTemp),lengthSpan,wire,sigm0R, ga,tWire, tWireR,Convert.ToSingle(C)) *
                    df2dL1(Convert.ToSingle(sigmTemp), Convert.ToSingle(lenghtBigTemp), ga, lengthSpan) / df1dL1(Convert.ToSingle(sigmTemp), Convert.ToSingle(lenghtBigTemp), ga, lengthSpan)) / (df2dL1(Convert.ToSingle(sigmTemp), Convert.ToSingle(lenghtBigTemp), ga, lengthSpan) / df1dL1(Convert.ToSingle(sigmTemp), Convert.ToSingle(lenghtBigTemp), ga, lengthSpan) *
                    df1dsi(Convert.ToSingle(sigmTemp), ga, lengthSpan, Convert.ToSingle(lenghtBigTemp), wire, tWire, tWireR, sigm0R, Convert.ToSingle(C)) - df2dsi(Convert.ToSingle(sigmTemp), Convert.ToSingle(lenghtBigTemp), lengthSpan, ga, deltaH));
                deltaLen = (-deltaSigma * df1dsi(Convert.ToSingle(sigmTemp), ga, lengthSpan, Convert.ToSingle(lenghtBigTemp), wire, tWire, tWireR, sigm0R, Convert.ToSingle(C)) - F1(Convert.ToSingle(sigmTemp), Convert.ToSingle(lenghtBigTemp), lengthSpan, wire, sigm0R, ga, tWire, tWireR, Convert.ToSingle(C))) / df1dL1(Convert.ToSingle(sigmTemp), Convert.ToSingle(lenghtBigTemp), ga, lengthSpan);
                sigmTemp += deltaSigma;
                lenghtBigTemp += deltaLen;

                // A NaN or infinite stress abandons the iteration in favour of the closed-form
                // Sigma0p.
                if (double.IsInfinity(sigmTemp) || double.IsNaN(sigmTemp))
                {
                    return Sigma0p(sigm0R, ga, gaR, deltaH, tWire, tWireR, span);
                }

            } while (counter++ <= 5000 && deltaLen * deltaLen + deltaSigma * deltaSigma >= eps);
            return Convert.ToSingle(sigmTemp);
        }

        public float GetSigmaTwoPoint(ISpan span, float deltHWire, float? airTemperature = null)
        {
            IWire wire = span.Wire;
            IConditionPoints condition = span.Condition;
            float squareWire = wire.SquareAluminiumRated + wire.SquareSteelRated;
            float massWire = wire.SpecificMassAluminium + wire.SpecificMassSteel;
            // The load comes from GaCalc using the condition's wind and ice wall, and stays fixed
            // while the stress is searched.
            float gaMass = API.Gamma.GaCalc(condition.WindSpeed, 
                wire.DiameterWire, 
                massWire, 
                squareWire, 
                condition.WallIce, 
                span.LengthSpan);
            // Heights are measured from the lower support altitude; Hx is each condition point's
            // target height on that base.
            float minHeight = span.Altitude2 > span.Altitude1 ? span.Altitude1 : span.Altitude2;
            float sigmSum = 0;
            float lengthEqSpanBig = 0;
            float lengthEqSpanSmall = 0;
            foreach (var point in condition.PointsBuildingSpan)
            {
                float Hsp = 0;
                float Hx = point.Height + point.Altitude - minHeight;
                // Step search per point: starts at 5 with step -0.1, and each time Hsp crosses to
                // the other side of Hx the step flips sign and shrinks tenfold (-0.1, then 0.01,
                // then -0.001). It ends within 0.001 of Hx or after 50000 steps.
                float sigm = 5;
                float deltaSigm = -0.1f;
                for (int iter = 0; Math.Abs(Hx - Hsp) > 0.001f && iter < 50000; iter++)
                {
                    API.LengthSpans.LengthEqSpan(gaMass, sigm, span.LengthSpan, deltHWire, ref lengthEqSpanBig, ref lengthEqSpanSmall);
                    float sagMax = API.Sags.Sag(sigm, gaMass, lengthEqSpanBig);
                    float sagMin = API.Sags.Sag(sigm, gaMass, lengthEqSpanSmall);
                    // Here the point distance is always measured from half the big equivalent span
                    // left of curve coordinate 0.
                    float lengthEqSpan_2 = -lengthEqSpanBig / 2;
                    sigm += deltaSigm;
                    Hsp = API.Axes.yEarthToX(span.Reliefs, lengthEqSpan_2 + point.Distance, sagMax, sagMin, lengthEqSpanBig, lengthEqSpanSmall, gaMass, sigm, span.HeightSupport1, span.HeightSupport2, span.Altitude1, span.Altitude2);
                    if (Hsp > Hx && deltaSigm > 0)
                        deltaSigm *= -0.1f;
                    if (Hsp < Hx && deltaSigm < 0)
                        deltaSigm *= -0.1f;
                    // A stress above 50000 throws instead of continuing the search.
                    if(sigm > 50000)
                    {
                        throw new Exception("Ошибка в итерационном методе, значение GetSigmaTwoPoint > 50000");
                    }
                }
                sigmSum += sigm;
            }
            // Mean of the per-point stresses; with no condition points this is 0 / 0, which in
            // float is NaN.
            return sigmSum / (condition.PointsBuildingSpan.Count);
        }
        
        public float SigmaRByCondition(ISpan span, float tempWire, float ga, float gaMass, float lengthSpan, float deltaHWire, ICondition cond, IWire wire)
        {
            // The reference stress and calculation temperature come from span.Condition, not from
            // cond; gaMass is the reference load and ga is the load of the state being solved.
            float res = API.Sigms.SigmaR(span.Condition.Sigm0, gaMass, span.Condition.WireTemperature, ga, tempWire, lengthSpan, deltaHWire, wire);
            return res;
        }
    }
}
