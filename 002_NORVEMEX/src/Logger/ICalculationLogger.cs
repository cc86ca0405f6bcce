/*
 * Async logging contract. AddCalculation returns a Guid, while the update and step calls take a
 * calculation Guid and return bool tasks.
 */
using SYVIRO.Calculate.Logger.Attributes;
using System;
using System.Threading.Tasks;

namespace SYVIRO.Calculate.Logger
{
    public interface ICalculationLogger
    {
        ELogLevel Level { get; set; }

        Task<Guid> AddCalculation(ICalcApiLog calc);

        Task<bool> UpdateResultCalculation(Guid id, ICalcApiLog calc);

        Task<bool> AddStepInfo(Guid calculationId, IStepCalculation step);

        Task<bool> AddStepError(Guid calculationId, IStepCalculation step);

    }
}
