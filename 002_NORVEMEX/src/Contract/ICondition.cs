/*
 * Describes one set of measured or assumed conditions: current, wire temperature, sigm0, air
 * temperature, wind, ice, air type and optional local overheating, stamped with DateCreate.
 */
using System;
using SYVIRO.Calculate.Enums;

namespace SYVIRO.Calculate.Contract
{
    public interface ICondition
    {
        /// <summary>
        /// Spelled TheCurent, unlike ICurrentLoad.TheCurrent, so code that maps between the two
        /// must match each spelling.
        /// </summary>
        float TheCurent { get; set; }

        float WireTemperature { get; set; }

        float Sigm0 { get; set; }

        float AirTemperature { get; set; }

        float WindSpeed { get; set; }

        float WindDirection { get; set; }
        /// <summary>
        /// Стенка льда
        /// </summary>
        /// <value>Толщина</value>
        float WallIce { get; set; }

        float SpecificWeightIce { get; set; }       

        DateTime DateCreate { get; set; }

        ETypeAir TypeAirPolution { get; set; }
        /// <summary>
        /// Местный нагрев
        /// </summary>
        float? LocalOverheating { get; set; }

    }
}
