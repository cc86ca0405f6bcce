/*
 * Passes a line's name, voltage class, span list and SpanError span IDs to the calculation; with
 * no constructor, all of them start null.
 */
using SYVIRO.Calculate.Contract;
using System;
using System.Collections.Generic;

namespace SYVIRO.Models.ContractModels.Line
{
    public class LineCalcContract : ICalcLine
    {
        public string Name { get; set; }
        public string VoltageClassName { get; set; }
        public IList<Guid> SpanError { get; set; }
        public IEnumerable<ICalcSpan> Spans { get; set; }
    }
}
