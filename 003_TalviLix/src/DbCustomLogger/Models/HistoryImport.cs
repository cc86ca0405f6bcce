/*
 * Describes one import run: who ran it, when, what kind of import it was, its result, and the log
 * messages tied to it.
 */
using SYVIRO.Models.Enums;
using System;
using System.Collections.Generic;

namespace DbCustomLogger.Models
{
    public class HistoryImport
    {
        public Guid UpdateToken { get; set; }
        public DateTime ImportDate { get; set; }
        public string UserName { get; set; }
        public ETypeImport Type { get; set; }

        public EResultImport Result { get; set; }
        public virtual ICollection<ImportLog> Logs { get; set; }

        public HistoryImport()
        {
            // The import date is set in UTC on construction, the same way a log entry gets its
            // time.
            ImportDate = DateTime.UtcNow;
        }
    }
}
