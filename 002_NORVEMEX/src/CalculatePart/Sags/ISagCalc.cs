/*
 * Declares sag calculations from ga, sigm0 and span lengths: an overall sag, the middle sag, the
 * sag at a given x, and the x for sag, plus a traction value from sigmMax and squareWire.
 */
using System.Linq;

using Newtonsoft.Json;

using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Logger.Attributes;

namespace SYVIRO.Calculate.CalculatePart.Sags
{
    internal interface ISagCalc : IApiCalc
    {
        /// <summary>
        /// Needs sagSmall and sagBig already computed, in addition to x and both span lengths.
        /// </summary>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float MaxSagByX(float x, float lengthSpanBig, float lengthSpan,
            float sagSmall, float sagBig, float ga, float sigm0);

        /// <summary>
        /// Takes lengthEqSpan as its single length input. The parameter order is sigm0 and then ga,
        /// which is the reverse of SagMiddle.
        /// </summary>
        [LogLevel(ELogLevel.Important)]
        [LogEvent(EEventLogging.AfterException)]
        float Sag(float sigm0, float ga, float lengthEqSpan);

        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float SagMiddle(float ga, float lengthSpan, float sigm0);

        /// <summary>
        /// Takes sigm, not sigm0, and needs the full, big and small span lengths.
        /// </summary>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float SagMiddleP(float lengthSpan, float lengthSpanBig, float lengthSpanSmall, float ga,
            float sigm);

        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float XForSag(float lengthSpan, float lengthSpanBig);

        /// <summary>
        /// Depends only on sigmMax and squareWire and on no span geometry.
        /// </summary>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float TractionMax(float sigmMax, float squareWire);
    }
}
