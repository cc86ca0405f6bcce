/*
 * Builds one calculator of type Tclass from a MethodsAPI. When a logger was given, it wraps the
 * calculator in LoggingAdvice, which writes step info and errors under the stored calculation id
 * at the logger's level.
 */
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.CalculatePart.Criterions;
using SYVIRO.Calculate.Logger;
using System;

namespace SYVIRO.Calculate.CalculatePart.Alfa
{
    class CalcFactory<Tclass, TInterface> where Tclass : TInterface where TInterface : IApiCalc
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
            // Классы расчёта создаются с API, которое их объединяет; без логгера шаги не пишутся
            var calc = (TInterface)Activator.CreateInstance(typeof(Tclass), api);
            if (_logger == null)
                return calc;
            var res = LoggingAdvice<TInterface>.Create(calc,
                s => _logger.AddStepInfo(_calcID, s),
                e => _logger.AddStepError(_calcID, e), _logger.Level);

            res.API = api;
            return res;
        }
    }
}
