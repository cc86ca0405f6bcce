using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.CalculatePart.Criterions;
using SYVIRO.Calculate.Logger;
using SYVIRO.CalculateBaseMethod.Logger;
using System;

namespace SYVIRO.Calculate.CalculatePart.Alfa
{
    class CalcFactory<Tclass, TInterface> where Tclass : TInterface, new() where TInterface : IApiCalc
    {
        private readonly ICalculationLogger _logger;
        private readonly Guid _calcID;

        internal CalcFactory(Guid calcID, ICalculationLogger logger)
        {
            _logger = logger;
            _calcID = calcID;
        }

        internal TInterface CreateCalcFactory(MethodsAPI api)
        {
            var res = LoggingAdvice<TInterface>.Create(new Tclass(),
                s => _logger.AddStepInfo(_calcID, s),
                e => _logger.AddStepError(_calcID, e), _logger.Level);

            res.API = api;
            return res;
        }
    }
}
