/*
 * Declares the load calculations that the other calculators consume as the float ga, from
 * intermediate Ga1 to Ga7 and P-values up to the combined Ga and GaCalc. The signatures fix an
 * order of calls: Ga3 needs the outputs of Ga1 and Ga2, Ga6 needs Ga1 and Ga4, Ga7 needs Ga3 and
 * Ga5, and P3 needs Ga1. A parallel n-suffixed set of methods takes a different parameter list and
 * carries no logging attributes.
 */
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Logger.Attributes;

namespace SYVIRO.Calculate.CalculatePart.Gammas
{
    internal interface IGammaCalc : IApiCalc
    {
        /// <summary>
        /// sWire and countWire default to 1, so a one-argument call passes only massWire; Ga1n
        /// below has no such defaults.
        /// </summary>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float Ga1(float massWire, float sWire = 1, int countWire = 1);

        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float P1(float massWire, float squareWire, int countWire = 1);

        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float Ga2(float diameterWire, float bR, float coeffGam = 0.9f, int countWire = 1);

        /// <summary>
        /// ga1 and ga2 are plain floats, so nothing stops a caller from swapping them; pass Ga1's
        /// result first and Ga2's second.
        /// </summary>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float Ga3(float ga1, float ga2, int countWire = 1);

        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float P3(float diameterWire, float squareWire, float ga1, int indexAreaWind, int countWire = 1);

        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float Ga4(float vWind, float diameterWire, float a, float k, float cx = -1, int countWire = 1);

        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float P4(float vWind, float diameterWire, float squareWire, float a, float k, float cx = -1, int countWire = 1);

        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float Ga5(float vWind, float diameterWire, float a, float k, float bR, float cx = -1, int countWire = 1);

        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float P5(float diameterWire, float squareWire, float a, float k, int indexAreaWind, int countWire = 1);

        /// <summary>
        /// Both inputs come from earlier steps. ga1 comes from Ga1 and ga4 from Ga4, so Ga1 and Ga4
        /// must run before this.
        /// </summary>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float Ga6(float ga1, float ga4, int countWire = 1);

        /// <summary>
        /// Chains two derived values: ga3 from Ga3, which itself needs Ga1 and Ga2, and ga5 from
        /// Ga5.
        /// </summary>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float Ga7(float ga3, float ga5, int countWire = 1);

        /// <summary>
        /// Only squareWire is required. Every other input is nullable, so callers may pass null,
        /// and this method and GaCalc are the only Gamma members tagged at the Main log level.
        /// </summary>
        [LogLevel(ELogLevel.Main)]
        [LogEvent(EEventLogging.AfterException)]
        float Ga(float squareWire, float? massWire, float? vWind, float? dWind, float? lengthSpan, float? diameterWire, float? bR);

        /// <summary>
        /// Takes every input non-nullable, unlike Ga, and defaults coeffGam to 0.9 and countWire to
        /// 1, the same defaults as Ga2.
        /// </summary>
        [LogLevel(ELogLevel.Main)]
        [LogEvent(EEventLogging.AfterException)]
        float GaCalc(float vWind, float diameterWire, float massWire, float squareWire,
            float bGr, float lengthSpan, float coeffGam = 0.9f, int countWire = 1);

        /// <summary>
        /// From here on the n-suffixed variants have no countWire parameter and no log attributes.
        /// Ga4n and Ga5n add dWind, squareWire and lengthSpan where Ga4 and Ga5 take a, k and cx.
        /// </summary>
        float Ga7n(float ga3, float ga5);
        float Ga6n(float ga1, float ga4);
        float Ga5n(float vWind, float dWind, float diameterWire, float squareWire, float lengthSpan, float bR);
        float Ga4n(float vWind, float dWind, float diameterWire, float squareWire, float lengthSpan);
        float Ga3n(float ga1, float ga2);
        float Ga2n(float diameterWire, float bR, float sWire);
        float Ga1n(float massWire, float sWire);
    }
}
