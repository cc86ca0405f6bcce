/*
 * Guid-keyed record linking a voltage class to optional height, span length and support length
 * values.
 */
using System;

namespace SYVIRO.Models.Base
{
    public interface IAllowableDistance : IIdEntity<Guid>
    {
        Guid VoltageClassId { get; set; }

        double? Height { get; set; }

        double? SpanLength { get; set; }
        double? SupportLength { get; set; }

        VoltageClass VoltageClass { get; set; }
    }
}
