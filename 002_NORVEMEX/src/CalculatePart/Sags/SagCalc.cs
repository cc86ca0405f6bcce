/*
 * Closed-form sag and tension helpers for a wire of stress sigm0 under specific load ga, reached
 * through MethodsAPI.Sags; none of them keeps state.
 */
using GlobalLibrary;
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.MathExtension;
using System;

namespace SYVIRO.Calculate.CalculatePart.Sags
{
    class SagCalc : ISagCalc,
        IApiCalc
    {
        public MethodsAPI API { get; set; }

        public SagCalc(MethodsAPI api)
        {
            API = api;
        }

        public float MaxSagByX(float x, float lengthSpanBig, float lengthSpan, float sagSmall, float sagBig, float ga, float sigm0)
        {
            return (2 * x + lengthSpanBig) / 2 / lengthSpan * (sagBig - sagSmall) + sigm0 / ga + sagSmall - sigm0 / ga * MathExt.ArcCos(x * ga / sigm0);
        }

        public float Sag(float sigm0, float ga, float lengthEqSpan)
        {
            // Catenary sag: sigm0 / ga * (cosh(ga * L / 2 / sigm0) - 1). Example: sigm0 10, ga
            // 0.01, L 200 gives 1000 * (cosh 0.1 - 1), about 5.0.
            return sigm0 / ga * (Convert.ToSingle(Math.Cosh(ga * lengthEqSpan / 2 / sigm0)) - 1);
        }

        public float SagMiddle(float ga, float lengthSpan, float f)
        {
            // The parabolic sag relation solved for stress, ga * L^2 / (8 * f) with f the sag; f =
            // 0 yields infinity.
            return ga * lengthSpan * lengthSpan / 8 / f;
        }

        public float SagMiddleP(float lengthSpan, float lengthSpanBig, float lengthSpanSmall, float ga, float sigm)
        {
            return sigm / ga * ((lengthSpan) / (lengthSpanBig + lengthSpanSmall) * (Convert.ToSingle(Math.Cosh(ga * lengthSpanBig / sigm / 2)) - Convert.ToSingle(Math.Cosh(ga * lengthSpanSmall / sigm / 2))) + Convert.ToSingle(Math.Cosh(ga * lengthSpanSmall / sigm / 2)) - Convert.ToSingle(Math.Cosh(ga * (lengthSpanSmall - lengthSpan) / sigm / 2)));
        }

        public float XForSag(float lengthSpan, float lengthSpanBig)
        {
            // Negative when the big equivalent span exceeds the span; for example, 200 and 300
            // give -50.
            return (lengthSpan - lengthSpanBig) / 2;
        }

        public float TractionMax(float sigmMax, float squareWire)
        {
            return sigmMax * squareWire;
        }
    }
}
