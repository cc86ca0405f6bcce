/*
 * Extends StepLog with a back-reference to the CalcApiLog it belongs to.
 */
using System;
using SYVIRO.Calculate.Logger.Models;

namespace SYVIRO.Models.Models.LoggerCalculate
{
    public class CalcStepLog: StepLog
    {
        public CalcApiLog Calculation { get; set; }

        public CalcStepLog() : base()
        {
        }

        /// <summary>
        /// Copies the step fields from an IStepCalculation; Calculation is not set here, so linking
        /// the step to its log is left to the caller.
        /// </summary>
        public CalcStepLog(SYVIRO.Calculate.Logger.IStepCalculation log) : base()
        {
            ClassName = log.ClassName;
            CalculationTime = log.CalculationTime;
            Message = log.Message;
            Method = log.Method;
            Parametrs = log.Parametrs;
            Type = log.Type;
        }
    }
}
