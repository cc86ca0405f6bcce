using System;
using System.Numerics;
using SYVIRO.Calculate.CalculatePart.Base;

namespace SYVIRO.Calculate.CalculatePart.LengthSpan
{
    internal class LengthSpanCalc : ILengthSpanCalc, IApiCalc
    {


        public MethodsAPI API { get; set; }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="api">Set API methods</param>
        public LengthSpanCalc(MethodsAPI api)
        {
            API = api;
        }

        /// <summary>
        /// Calculates the equivalent lengths of adjacent spans
        /// </summary>
        /// <param name="ga">Gamma</param>
        /// <param name="sigm0">Sigma initial value</param>
        /// <param name="lengthSpan">Default span length</param>
        /// <param name="deltHWire">Height difference of wire</param>
        /// <param name="lengthBigSpan">Big span</param>
        /// <param name="lengthSmallSpan">Small span</param>
        public void LengthEqSpan(float ga, float sigm0, float lengthSpan, float deltHWire, ref float lengthBigSpan, ref float lengthSmallSpan)
        {
            var counter = 0;
            lengthBigSpan = LengthSpanBig0(lengthSpan, sigm0, deltHWire, ga);
            float deltaLengthSpanCur = 0;
            do
            {
                deltaLengthSpanCur = API.LengthSpans.DeltaLengthSpan(ga, lengthBigSpan, sigm0, lengthSpan, deltHWire);
                lengthBigSpan += deltaLengthSpanCur;
                if (Math.Abs(deltaLengthSpanCur) < 0.01f) break;
            } while (++counter < 10000);

            // The two spans always average to lengthSpan. For example, 300 with a big span of 320
            // gives 280.
            lengthSmallSpan = 2 * lengthSpan - lengthBigSpan;
        }
        /// <summary>
        /// Calculates the greater length of the adjacent spans at the initial approximation
        /// </summary>
        /// <returns>Greater length of the adjacent spans at the initial approximation</returns>
        public float LengthSpanBig0(float lengthSpan, float sigm0, float deltHWire, float ga)
        {
            // For example, lengthSpan 300, sigm0 60, ga 0.03 and deltHWire 10 give 300 + 4000 * 10
            // / 300 ≈ 433.3.
            return lengthSpan + 2 * sigm0 / ga * (deltHWire / lengthSpan);
        }

        /// <summary>
        /// Delta of adjacent spans
        /// </summary>
        /// <param name="ga">Gamma</param>
        /// <param name="lengthBigSpan">Big span</param>
        /// <param name="sigm0">Sigm0 value</param>
        /// <param name="lengthSpan">Standart span</param>
        /// <param name="deltHpr">Deflection of spans</param>
        public float DeltaLengthSpan(float ga, float lengthBigSpan, float sigm0, float lengthSpan, float deltHpr)
        {
            var a1 = -2 * sigm0 / ga;
            var cos1 = ga * lengthBigSpan / 2 / sigm0;
            var cos2 = ga * (2 * lengthSpan - lengthBigSpan) / 2 / sigm0;

            var d1 = Convert.ToSingle(Math.Cosh(cos1)) - Convert.ToSingle(Math.Cosh(cos2)) - ga * deltHpr / sigm0;
            var d2 = Convert.ToSingle(Math.Sinh(cos1) + Math.Sinh(cos2));

            return a1 * d1 / d2;
        }
    }
}
