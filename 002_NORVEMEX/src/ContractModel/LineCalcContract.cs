/*
 * Carries a line's calculation output: its voltage class and name, the per-span results, and a
 * list of span IDs under SpanError.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SYVIRO.Calculate.Contract;

namespace SYVIRO.Calculate.ContractModel
{
    public class LineCalcContract : ICalcLine
    { 
        public string VoltageClassName { get; set; }
        public string Name { get; set; }
        public IList<Guid>  SpanError { get; set; }
        public IEnumerable<ICalcSpan> Spans { get; set; }

        /// <summary>
        /// Both collections start empty so callers can read them without null checks.
        /// </summary>
        public LineCalcContract()
        {
            Spans = new List<ICalcSpan>();
            SpanError = new List<Guid>();
        }

    }
}
