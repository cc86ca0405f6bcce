/*
 * Log record identified by a Guid, holding only the event time.
 */
using System;
using SYVIRO.Models.Base;

namespace SYVIRO.Models.Logger.Models
{
    public class LogEvent: IIdEntity<Guid>
    {
        public Guid Id { get; set; }

        public DateTime DateEvent { get; set; }
    }
}
