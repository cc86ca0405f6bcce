/*
 * Extends ICondition with a collection of measured points taken along the span.
 */
using System.Collections.Generic;

namespace SYVIRO.Calculate.Contract
{
    public interface IConditionPoints : ICondition
    {
        ICollection<IPointMeasuring> PointsBuildingSpan { get; set; }
    }
}
