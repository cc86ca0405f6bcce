/*
 * Float inputs of one condition set (current, wire and air temperature, wind, ice), plus a
 * creation time and a TypeAirPolutionId Guid.
 */
using System;

namespace SYVIRO.Models.Base
{
    public interface ICondition
    {
        float TheCurent { get; set; }
        float WireTemperature { get; set; }
        float AirTemperature { get; set; }

        float WindSpeed { get; set; }
        float WindDirection { get; set; }
        float WallIce { get; set; }
        float SpecificWeightIce { get; set; }

        DateTime DateCreate { get; set; }
        Guid TypeAirPolutionId { get; set; }
    }
}
