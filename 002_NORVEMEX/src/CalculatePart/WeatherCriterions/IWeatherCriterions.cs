/*
 * Declares the weather-side inputs: a value from hc and an air type, a conversion of wind
 * direction, and two terms, Rv and Rc, that can record intermediate results.
 */
using System.Linq;

using SYVIRO.Calculate.Enums;
using SYVIRO.Calculate.Models;
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Logger.Attributes;

namespace SYVIRO.Calculate.CalculatePart.WeatherCriterions
{
    internal interface IWeatherCriterions: IApiCalc

    {
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float Wp(float hc, ETypeAir typeAirPolution);

        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float ConventionFromDirectionWind(float directionWind);

        /// <summary>
        /// The inter parameter is optional. Passing a CalcIntermediate gives the method an object
        /// to fill, and null is the default.
        /// </summary>
        [LogLevel(ELogLevel.Important)]
        [LogEvent(EEventLogging.AfterException)]
        float Rv(
               float alfaT,
               float tWire,
               float tAir,
               float dWire,
               CalcIntermediate inter = null);

        /// <summary>
        /// month is an int defaulting to 6, and inter is optional as in Rv. The air type arrives as
        /// ETypeAir, as it does for Wp.
        /// </summary>
        [LogLevel(ELogLevel.Important)]
        [LogEvent(EEventLogging.AfterException)]
        float Rc(float maxAltitude,
            float diametrWire, float geogrLatitude,
            float orientation, ETypeAir typeAirPolution, int month = 6, CalcIntermediate inter = null);
    }
}
