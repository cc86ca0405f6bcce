/*
 * Declares two inverse calculations for an ISpan over a time span: temperature from current, and
 * current from temperature. Both accept an optional condition and an optional starting wire
 * temperature.
 */
using System.Linq;

using Newtonsoft.Json;

using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Logger.Attributes;

namespace SYVIRO.Calculate.CalculatePart.Overload
{
    internal interface IOverloadCalc: IApiCalc
    {
        /// <summary>
        /// The first letter of both method names is the Cyrillic С, so any call or implementation
        /// must use that same character. Leaving initTWire null is allowed by its default.
        /// </summary>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float СalculateTemperature(ISpan span, float current, float timeWire, IConditionPoints condition 
            = null, float? initTWire = null);

        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float СalculateCurrent(ISpan span, float tempWire, float timeWire, IConditionPoints condition = null,
            float? initTWire = null);


    }
}
