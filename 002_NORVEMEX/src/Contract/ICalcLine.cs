/*
 * Groups a line's computed spans under its voltage class and name, and lists span Guids in
 * SpanError.
 */
using System;
using System.Collections.Generic;

namespace SYVIRO.Calculate.Contract
{
    public interface ICalcLine
    {
        string VoltageClassName { get; set; }

        string Name { get; set; }

        IEnumerable<ICalcSpan> Spans { get; set; }

        IList<Guid> SpanError { get; set; }
    }
}
