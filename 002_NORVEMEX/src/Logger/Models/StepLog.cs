/*
 * A settable data record implementing IStepCalculation, with time, class and method names,
 * message, parameter text, an ETypeLog type, its own Id and a separate CalculationId Guid.
 */
using SYVIRO.Calculate.Enums;
using System;

namespace SYVIRO.Calculate.Logger.Models
{
    public class StepLog : IStepCalculation
    {
        public Guid Id { get; set; }
        public DateTime CalculationTime { get; set; }
        public string ClassName { get; set; }
        public string Message { get; set; }
        public string Method { get; set; }
        public string Parametrs { get; set; }
        public ETypeLog Type { get; set; }
        public Guid CalculationId { get; set; }
    }
}
