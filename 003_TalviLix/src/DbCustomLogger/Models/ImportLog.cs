/*
 * Describes one message written during an import run, with a link back to the run it belongs to.
 */
using SYVIRO.Models.Base;
using SYVIRO.Models.Enums;
using System;

namespace DbCustomLogger.Models
{
    public class ImportLog : IIdEntity<Guid>
    {
        public Guid Id { get; set; }
        public string Message { get; set; }
        public ETypeImport Type { get; set; }

        public EResultImport Result { get; set; }
        /// <summary>
        /// Identifies the owning run; it pairs with the Import navigation property below.
        /// </summary>
        public Guid HistoryImportID { get; set; }
        //навигационное свойство
        public HistoryImport Import { get; set; }

        public ImportLog()
        { }
    }
}
