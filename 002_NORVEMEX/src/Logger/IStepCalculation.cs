/*
 * One logged step within a calculation, marked by ETypeLog as before, after or error.
 */
using SYVIRO.Calculate.Enums;
using System;

namespace SYVIRO.Calculate.Logger
{
    public interface IStepCalculation
    {
        Guid Id { get; set; }
        DateTime CalculationTime { get; set; }
        string Message { get; set; }
        string ClassName { get; set; }
        string Method { get; set; }
        string Parametrs { get; set; }
        /// <summary>
        /// Guid of the owning calculation record.
        /// </summary>
        Guid CalculationId { get; set; }
        ETypeLog Type { get; set; }
    }
}
