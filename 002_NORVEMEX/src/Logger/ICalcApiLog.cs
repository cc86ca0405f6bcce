/*
 * One logged calculation call: its identity, time, message, method, parameters text and an outcome
 * from EResultCalculation.
 */
using SYVIRO.Calculate.Enums;
using System;

namespace SYVIRO.Calculate.Logger
{
    public interface ICalcApiLog
    {
        Guid Id { get; set; }
        DateTime CalculationTime { get; set; }
        string Message { get; set; }
        string Method { get; set; }
        string Parametrs { get; set; }
        EResultCalculation Result { get; set; }
    }
}
