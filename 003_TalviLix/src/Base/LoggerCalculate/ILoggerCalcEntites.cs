using Microsoft.EntityFrameworkCore;
using SYVIRO.Models.Models.LoggerCalculate;

namespace SYVIRO.Models.Base.LoggerCalculate
{
    /// <summary>
    /// Интерфейс для логгирования выполнения расчета в UI клиенте
    /// </summary>
    public interface ILoggerCalcEntites
    {
        /// <summary>
        /// A context implementing this exposes calculation and step log sets.
        /// </summary>
        DbSet<CalcApiLog> CalculateLogs { get; set; }
        DbSet<CalcStepLog> CalculateStepLogs { get; set; }
    }
}
