/*
 * Declares the top-level mechanical checks. Each takes ga, a height difference and an ISpan, and
 * two of them also take gaMass, an optional IConditionPoints and out parameters.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Logger.Attributes;

namespace SYVIRO.Calculate.CalculatePart.Mech
{
    internal interface IMechCalc : IApiCalc
    {

        [LogLevel(ELogLevel.Main)]
        [LogEvent(EEventLogging.AfterException)]
        float MinToGroundCalc(float sigmR0, float ga, float deltaHWire, ISpan span);

        /// <summary>
        /// Besides the int it returns, it sets iWire and tWire through out parameters. A null
        /// condition is allowed because that is the default.
        /// </summary>
        [LogLevel(ELogLevel.Main)]
        [LogEvent(EEventLogging.AfterException)]
        int MaxWireTemperatureBySize(float ga, float gaMass, float deltaHWire, ISpan span,
            out float iWire, out float tWire, IConditionPoints condition = null);
        
        /// <summary>
        /// Returns one ICalcBarrier per result as a list, and reports tWire through an out
        /// parameter as MaxWireTemperatureBySize does.
        /// </summary>
        [LogLevel(ELogLevel.Main)]
        [LogEvent(EEventLogging.AfterException)]
        IList<ICalcBarrier> BarrierBySize(
            float ga, float gaMass, float deltaHWire, ISpan span, 
            out float tWire, IConditionPoints condition = null);

    }
}
