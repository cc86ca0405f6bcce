/*
 * A settable data record implementing ICalcApiLog: time, Guid, message, method name, parameter
 * text and an EResultCalculation result.
 */
using SYVIRO.Calculate.Enums;
using System;

namespace SYVIRO.Calculate.Logger.Models
{
    public class ApiLog : ICalcApiLog
    {
        public DateTime CalculationTime { get; set; }
        public Guid Id { get; set; }
        public string Message { get; set; }
        public string Method { get; set; }
        public string Parametrs { get; set; }
        public EResultCalculation Result { get; set; }
    }
}
