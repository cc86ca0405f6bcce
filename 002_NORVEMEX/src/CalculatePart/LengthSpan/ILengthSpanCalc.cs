/*
 * Declares three span-length calculations. Each takes ga, sigm0, the span length and a height
 * difference, and LengthEqSpan yields the big and small lengths together.
 */
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Logger.Attributes;

namespace SYVIRO.Calculate.CalculatePart.LengthSpan
{
    // ReSharper disable once UnusedMember.Global
    internal interface ILengthSpanCalc : IApiCalc
    {
        /// <summary>
        /// Returns nothing. It writes both results through ref parameters, so the caller must give
        /// both variables a value before the call.
        /// </summary>
        [LogLevel(ELogLevel.Important)]
        [LogEvent(EEventLogging.AfterException)]
        void LengthEqSpan(float ga, float sigm0, float lengthSpan, float deltHWire, ref float lengthBigSpan, ref float lengthSmallSpan);

        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float LengthSpanBig0(float lengthSpan, float sigm0, float deltHWire, float ga);

        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float DeltaLengthSpan(float ga, float lengthBigSpan, float sigm0, float lengthSpan, float deltHpr);
    }
}
