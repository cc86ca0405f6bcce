/*
 * Declares the search for the smallest wire-to-ground clearance in a span. It returns a
 * SpanGroundMin from the sags, span lengths, ga and sigm0.
 */
using System;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Models.Internal;
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Logger.Attributes;

namespace SYVIRO.Calculate.CalculatePart.Span
{
    internal interface ISpanCalc : IApiCalc
    {
        
        /// <summary>
        /// x is nullable and defaults to null, so callers can omit a position. lHMin defaults to 0.
        /// </summary>
        [LogLevel(ELogLevel.Main)]
        [LogEvent(EEventLogging.AfterException)]
        SpanGroundMin MinToGround(float ga, float sigm0,
            float sagSmall, float sagBig, float lengthSmallSpan, float lengthBigSpan, ISpan span, float? x = null, float lHMin = 0);
    }
}
