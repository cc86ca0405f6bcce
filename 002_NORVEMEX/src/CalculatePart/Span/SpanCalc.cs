/*
 * Finds the lowest clearance along a span by sampling 101 evenly spaced points across it. At each
 * point it asks the axes calculator, reached through the shared MethodsAPI, for the ground-related
 * height.
 */
using SYVIRO.Calculate.Calculate;
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Extension;
using SYVIRO.Calculate.Logger.Attributes;
using SYVIRO.Calculate.MathExtension;
using SYVIRO.Calculate.Models.Internal;
using System;
namespace SYVIRO.Calculate.CalculatePart.Span
{
    internal class SpanCalc : ISpanCalc, IApiCalc
    {
         public MethodsAPI API { get; set; }
        public SpanCalc(MethodsAPI api) 
        {
            API = api;
        }

        /// <summary>
        /// Определение минимального расстояния H от поверхности земли (воды)
        /// </summary>
        /// <param name="ga">Удельная нагрузка</param>
        /// <param name="sigm0">Удельное напряжение в проводе провода при НУ</param>
        /// <param name="span">пролет</param>
        /// <param name="x">координата точки подвеса провода</param>
        /// <param name="lHMin">шаг расстояния препятствия</param>
        public SpanGroundMin MinToGround(
         float ga,
         float sigm0,
         float sagSmall,
         float sagBig,
         float lengthSmallSpan,
         float lengthBigSpan,
         ISpan span,
         float? x = null,
           float lHMin = 0
        )
        {
            // When no start is given, sampling starts at minus half the big span length if support
            // 1's top (altitude plus support height) is at least support 2's top, and otherwise at
            // minus half the small span length.
            x = x ?? (span.Altitude1 + span.HeightSupport1 >= span.Altitude2 + span.HeightSupport2
                ? -lengthBigSpan / 2f
                : -lengthSmallSpan / 2f);

            var lHStep = span.LengthSpan / 100;//100 - число точек шага
            var hMin = span.HeightSupport1;

            // i runs from 0 to 100 inclusive, so with a LengthSpan of 300 the step is 3 and the
            // points run from x to x+300.
            for (int i = 0; i < 101; i++)
            {
                var xx = x.Value + lHStep * i;
                var yy = API.Axes.yEarthToX(span.Reliefs,
                    xx, sagSmall, sagBig, lengthSmallSpan, lengthBigSpan, ga, sigm0,
                                    span.HeightSupport1, span.HeightSupport2, span.Altitude1, span.Altitude2);

                // The minimum starts at HeightSupport1, so if no sample falls below it the result
                // keeps that height together with the lHMin argument. LMin is an offset from the
                // start x, not an absolute abscissa.
                if (hMin > yy)
                {
                    hMin = yy;
                    lHMin = xx - x.Value;
                }
            }
            return new SpanGroundMin() { HMin = hMin, LMin = lHMin };
        }
    }
}
