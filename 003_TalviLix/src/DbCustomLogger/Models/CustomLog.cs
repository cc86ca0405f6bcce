/*
 * Describes one stored log entry; the data annotations mark its key and cap the level and message
 * lengths.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DbCustomLogger.Models
{
    public class CustomLog
    {
        [Key]
        public int ID { get; set; }
        public LogEventEnum EventLogType { get; set; }
        [MaxLength(50)]
        public string LevelLog { get; set; }
        [MaxLength(4000)]
        public string MessageLog { get; set; }
        public string ControllerName { get; set; }
        public string ExceptionStackTrace { get; set; }
        public DateTime DateLog { get; set; }

        public CustomLog()
        {
            // The time is set in UTC when the object is built, so each new entry carries its
            // creation time unless a caller replaces it.
            DateLog = DateTime.UtcNow;
        }
    }
}
