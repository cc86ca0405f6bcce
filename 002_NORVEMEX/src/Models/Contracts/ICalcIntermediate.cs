/*
 * A named intermediate value with format and info text, nesting further results of the same type
 * as a tree.
 */
using System.Collections.Generic;

namespace SYVIRO.Calculate.Models.Contracts
{
    public interface ICalcIntermediate
    {
        string Name { get; set; }
        double Value { get; set; }
        string Format { get; set; }
        string Info { get; set; }

        List<ICalcIntermediate> Subresults { get; set; }
    }
}
