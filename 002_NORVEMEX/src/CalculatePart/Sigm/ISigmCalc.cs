/*
 * Declares the sigma calculations. SigmaR0 starts from an ISpan, SigmaR and SigmaRByCondition
 * recompute for another wire temperature, and SigmaMax works from ga, sigm0 and sagSmall. F1 and
 * F2 form a pair of functions of sigm0 and lengthSpanBig, with four df methods named after them,
 * and CoeffA and CoeffC supply coefficients.
 */
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Logger.Attributes;

namespace SYVIRO.Calculate.CalculatePart.Sigm
{
    internal interface ISigmCalc : IApiCalc
    {
        /// <summary>
        /// The first argument, sigmR0, has the same name as the value SigmaR0 returns. tWireCalc
        /// and tWire are adjacent-ranked floats in different positions, so their order must be
        /// checked at each call.
        /// </summary>
        [LogLevel(ELogLevel.Main)]
        [LogEvent(EEventLogging.AfterException)]
        float SigmaR(
                float sigmR0,
                float gaMass,
                float tWireCalc,
                float ga,
                float tWire,
                float lengthSpan,
                float deltHWire,
                IWire wire
                );

        [LogLevel(ELogLevel.Important)]
        [LogEvent(EEventLogging.AfterException)]
        float SigmaMax(
                 float ga,
                 float sigm0,
                 float sagSmall
                 );

        /// <summary>
        /// Only F1 and df1dsi take a parameter named c. CoeffC is the member whose name matches it.
        /// </summary>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float F1(
                 float sigm0,
                 float lengthSpanBig,
                 float lengthSpan,
                 IWire wire,
                 float sigmR0,
                 float ga,
                 float tWire,
                 float tWireCalc,
                 float c
                 );

        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float F2(
                 float sigm0,
                 float lengthSpanBig,
                 float ga,
                 float lengthSpan,
                 float deltaHWire
                 );

        /// <summary>
        /// Its parameter order (sigm0, lengthSpanBig, ga, lengthSpan) differs from F1, where
        /// lengthSpan comes before IWire.
        /// </summary>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float df1dL1(float sigm0,
                 float lengthSpanBig,
                 float ga,
                 float lengthSpan);

        /// <summary>
        /// Its parameter order differs from F1: ga comes second and lengthSpanBig fourth, and tWire
        /// and tWireCalc come before sigmR0. All are floats, so a mismatch compiles silently.
        /// </summary>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float df1dsi(float sigm0,
                 float ga,
                 float lengthSpan,
                 float lengthSpanBig,
                 IWire wire,
                 float tWire,
                 float tWireCalc,
                 float sigmR0,
                 float c);

        /// <summary>
        /// It reorders F2's inputs, putting lengthSpan before ga where F2 puts ga first. Copying
        /// F2's argument list here will swap them.
        /// </summary>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float df2dsi(float sigm0,
                 float lengthSpanBig,
                 float lengthSpan,
                 float ga,
                 float deltaHWire);

        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float df2dL1(float sigm0,
                 float lengthSpanBig,
                 float ga,
                 float lengthSpan);

        /// <summary>
        /// The only coefficient method that takes both gaMass and an IWire. sigmTemp comes first
        /// where the F methods start with sigm0.
        /// </summary>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float CoeffA(float sigmTemp,
                 float lengthSpan,
                 float ga,
                 IWire wire,
                 float tWire,
                 float tWireCalc,
                 float sigmR0,
                 float gaMass);

        /// <summary>
        /// Takes the small span length before the big one.
        /// </summary>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float CoeffC(float sigmR0,
                 float ga,
                 float lengthSpanSmall,
                 float lengthSpanBig);

        [LogLevel(ELogLevel.Main)]
        [LogEvent(EEventLogging.AfterException)]
        float SigmaR0(ISpan span);

        /// <summary>
        /// The airTemperature parameter is nullable and defaults to null, so callers may omit it.
        /// </summary>
        [LogLevel(ELogLevel.Main)]
        [LogEvent(EEventLogging.AfterException)]
        float GetSigmaTwoPoint(ISpan span, float deltHWire, float? airTemperature = null);

        /// <summary>
        /// Takes the ISpan, an ICondition and an IWire separately, with the temperature given as
        /// tempWire.
        /// </summary>
        [LogLevel(ELogLevel.Important)]
        [LogEvent(EEventLogging.AfterException)]
        float SigmaRByCondition(
            ISpan span,
            float tempWire,
            float ga,
            float gaMass,
            float lengthSpan,
            float deltaHWire,
            ICondition cond,
            IWire wire);

    }
}
