/*
 * Extends the calculation library's ApiLog with a Dc string, a user name and a list of steps.
 */
using System.Collections.Generic;
using SYVIRO.Calculate.Logger;
using SYVIRO.Calculate.Logger.Models;

namespace SYVIRO.Models.Models.LoggerCalculate
{
    public class CalcApiLog : ApiLog
    {
        public string Dc { get; set; }

        public string UserName { get; set; }

        public ICollection<CalcStepLog> Steps { get; set; }

        public CalcApiLog() : base()
        {

        }

        /// <summary>
        /// Copies the shared log fields from an ICalcApiLog; Dc, UserName and Steps are left unset
        /// here.
        /// </summary>
        public CalcApiLog(ICalcApiLog log) : base()
        {
            CalculationTime = log.CalculationTime;
            Message = log.Message;
            Method = log.Method;
            Parametrs = log.Parametrs;
            Result = log.Result;
            Id = log.Id;
        }
    }
}
