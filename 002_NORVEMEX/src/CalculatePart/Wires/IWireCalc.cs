/*
 * Declares the wire calculations: resistance, wire temperature from weather and current, the
 * height difference between supports, the temperature limits of an IWire, and current from
 * temperature.
 */
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Models;
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Logger.Attributes;

namespace SYVIRO.Calculate.CalculatePart.Wires
{
    internal interface IWireCalc : IApiCalc
    {
        /// <summary>
        /// Takes an optional CalcIntermediate, like Rv and Rc, to receive intermediate values.
        /// </summary>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float Rn(float tWire, float resistance20, float currentToWire, IWire wire,
            CalcIntermediate inter = null);

        /// <summary>
        /// The condition is optional, with null as the default. Wind speed and direction are passed
        /// separately from the ISpan.
        /// </summary>
        [LogLevel(ELogLevel.Main)]
        [LogEvent(EEventLogging.AfterException)]
        float TemperatureWire(float tAir, float vWind, float directionWind, float iWire,
            ISpan span, IConditionPoints condition = null);

        /// <summary>
        /// Takes two altitude and support-height pairs. Its float result matches the deltaHWire
        /// parameters that the Mech, Sigm and LengthSpan calculators take.
        /// </summary>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float DeltaHWire(float altitude1, float heightSupport1, float altitude2, float heightSupport2);

        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float GetMaxTemperatureWire(IWire wire);

        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float GetPermissibleTemperatureWire(IWire wire);

        /// <summary>
        /// Takes the concrete Condition model, not ICondition, unlike SigmaRByCondition.
        /// </summary>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float CalculateWireCurrent(IWire wire, float tempWire, Condition cond);

    }
}
