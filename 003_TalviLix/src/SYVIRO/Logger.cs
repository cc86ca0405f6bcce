/*
 * Writes exception records and import-result records to the database. Each call opens and disposes
 * its own MVLContext. It also maps event-type codes to Russian display labels. Both write methods
 * catch every failure and return a bool that is true when the added entry reads as Unchanged after
 * saving.
 */
using System;
using System.Threading.Tasks;
using DbCustomLogger;
using DbCustomLogger.Models;
using Microsoft.EntityFrameworkCore;
using SYVIRO.Models.Enums;


namespace SYVIRO
{
    public static class Logger
    {

        #region Methods

        /// <summary>
        /// The write runs on a thread-pool task but is waited on with .Result, so the method
        /// finishes synchronously and its returned task is already complete.
        /// </summary>
        public static async Task<bool> AddLogAsync(Exception ex)
        {
            return Task.Run(() =>
            {
                try
                {
                    using (var db = new MVLContext())
                    {
                        // Only the first inner exception is included, and its message is joined
                        // with no separator.
                        string messageLog = ex.Message + (ex.InnerException != null ? ex.InnerException.Message : "");
                        // Caps the text at 4000 characters; a 4500-character message keeps its
                        // first 4000.
                        if (messageLog.Length >= 4000)
                            messageLog = messageLog.Substring(0, 4000);
                        var addingLog = db.Logs.Add(new CustomLog { EventLogType = LogEventEnum.Exception, ExceptionStackTrace = ex.StackTrace, MessageLog = messageLog, ControllerName = ex.Source });
                        db.SaveChanges();
                        // After a successful insert, EF marks the entry Unchanged, which makes
                        // this true.
                        return addingLog.State == EntityState.Unchanged;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
               
            }).Result;
        }

        /// <summary>
        /// Each record gets a fresh Id, and updateToken links it to an import history entry.
        /// </summary>
        public static async Task<bool> AddLogImportAsync(string messageText, ETypeImport typeImport, EResultImport resultImport = EResultImport.Error, Guid updateToken = default)
        {

            try
            {
                using (var db = new MVLContext())
                {
                    var res = await db.ImportLogs.AddAsync(new ImportLog
                    {
                        Id = Guid.NewGuid(),
                        HistoryImportID = updateToken,
                        Result = resultImport,
                        Message = messageText,
                        Type = typeImport
                    });

                    await db.SaveChangesAsync();
                    return res.State == EntityState.Unchanged;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Codes outside the two known event types fall through to the default label.
        /// </summary>
        public static string GetEventName(int id)
        {
            switch (id)
            {
                case (int)LogEventEnum.Exception:
                    return "Ошибка";
                case (int)LogEventEnum.Info:
                    return "Информационное сообщение";
                default:
                    return "Неопозннаное событие";
            }
        }
        #endregion
    }
}
