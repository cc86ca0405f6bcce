/*
 * Records a calculation run and its steps for one user and Dc, creating a new TContext for each
 * database operation. AddCalculation inserts the run header at once and returns its new id.
 * AddStepError and AddStepInfo only buffer step records in memory under that id. SaveSteps or
 * Dispose writes the buffer in one batch and then drops it. UpdateResultCalculation later writes
 * the result and message onto the stored header, or inserts it if missing. Failures are passed to
 * Logger.AddLogAsync and become Guid.Empty or false.
 */
using SYVIRO;
using SYVIRO.Models.Models.LoggerCalculate;
using System;
using System.Collections.Generic;
using System.Linq;
using SYVIRO.Models.Base.LoggerCalculate;
using SYVIRO.Calculate.Logger;
using SYVIRO.Calculate.Logger.Attributes;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace SYVIRO
{
    /// <summary>
    /// The new() constraint is needed because every operation builds and disposes its own context.
    /// </summary>
    public class LoggerCalculateHelper<TContext> : ICalculationLogger where TContext : DbContext, ILoggerCalcEntites, new()
    {
        string _userName;
        string _dcName;
        /// <summary>
        /// Nothing stops step writes in both SaveSteps and Dispose; Error stops them only in
        /// Dispose.
        /// </summary>
        public ELogLevel Level { get; set; }
        private IList<CalcStepLog> _steps { get; set; }
        public LoggerCalculateHelper(string userName, string dcName, ELogLevel lvl = ELogLevel.Info)
        {
            _userName = userName;
            _dcName = dcName;
            _steps = new List<CalcStepLog>();
            Level = lvl;
        }

        public async Task<Guid> AddCalculation(ICalcApiLog calc)
        {
            return await Task.Run(() =>
            {
                try
                {
                    // The id is also written onto the caller's object, so calc.Id matches the
                    // stored row; on failure Guid.Empty is returned instead.
                    calc.Id = Guid.NewGuid();
                    var logCalc = new CalcApiLog(calc);
                    logCalc.Dc = this._dcName;
                    logCalc.UserName = this._userName;
                    using (var db = new TContext())
                    {
                        db.CalculateLogs.Add(logCalc);
                        db.SaveChanges();
                        db.Database.CloseConnection();
                    }
                    return calc.Id;
                }
                catch (Exception ex)
                {
                    Logger.AddLogAsync(ex);
                    return Guid.Empty;
                }
            });
        }

        public async Task<bool> AddStepError(Guid calculationId, IStepCalculation step)
        {
            try
            {
                // Level is not checked, so steps are buffered whatever the level; after SaveSteps
                // or Dispose has set the buffer to null, the Add below throws and false is
                // returned.
                step.CalculationId = calculationId;
                var stepLog = new CalcStepLog(step);
                stepLog.Id = Guid.NewGuid();
                stepLog.CalculationId = calculationId;

                _steps.Add(stepLog);
                return true;
            }
            catch (Exception ex)
            {
                Logger.AddLogAsync(ex);
                return false;
            }
        }

        public async Task<bool> AddStepInfo(Guid calculationId, IStepCalculation step)
        {
            try
            {
                // Does the same work as AddStepError; the step kind comes only from the step
                // object itself.
                step.CalculationId = calculationId;
                var stepLog = new CalcStepLog(step);
                stepLog.Id = Guid.NewGuid();
                stepLog.CalculationId = calculationId;

                _steps.Add(stepLog);
                return true;
            }
            catch (Exception ex)
            {
                Logger.AddLogAsync(ex);
                return false;
            }
        }

        public async Task<bool> UpdateResultCalculation(Guid id, ICalcApiLog calc)
        {
            try
            {
                calc.Id = id;
                var logCalc = new CalcApiLog(calc);
                logCalc.Dc = this._dcName;
                logCalc.UserName = this._userName;
                using (var db = new TContext())
                {
                    // An existing row keeps its other fields and takes only the new Result and
                    // Message.
                    var hasCalc = db.CalculateLogs.FirstOrDefault(x => x.Id == id);
                    if (hasCalc == null)
                        db.CalculateLogs.Add(logCalc);
                    else
                    {
                        hasCalc.Result = logCalc.Result;
                        hasCalc.Message = logCalc.Message;
                    }
                    db.SaveChanges();
                    db.Database.CloseConnection();
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.AddLogAsync(ex);
                return false;
            }
        }
        public async Task<bool> SaveSteps()
        {
           return await Task.Run(() =>
            {
                try
                {
                    if (Level != ELogLevel.Nothing)
                    {
                        using (var db = new TContext())
                        {
                            // Error level is still written here, unlike in Dispose.
                            db.CalculateStepLogs.AddRange(_steps);
                            db.SaveChanges();
                        }
                    }
                    // The buffer is dropped even when nothing was written, so a later Dispose
                    // cannot save the same steps twice.
                    _steps = null;
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.AddLogAsync(ex);
                    return false;
                }
            });
            
        }

        public void Dispose()
        {
            // Writes leftover steps only when SaveSteps has not run, the level is neither Nothing
            // nor Error, and the buffer is not empty; unlike the other members, exceptions here
            // are not caught.
            if (this.Level != ELogLevel.Nothing && this.Level != ELogLevel.Error && _steps != null && _steps.Count != 0)
            {
                using (var db = new TContext())
                {
                    db.CalculateStepLogs.AddRange(_steps);
                    db.SaveChanges();
                }
            }
            _steps = null;
        }
    }
}
