using System;

namespace SYVIRO.Models.Base
{
    /// <summary>
    /// Интерфейс для выявления связки бд сущностей
    /// </summary>
    public interface ISpanDependency
    {
        /// <summary>
        /// SpanId and Span refer to the same span; keep them consistent.
        /// </summary>
        Guid SpanId { get; set; }
        Span Span { get; set; }
    }
}
