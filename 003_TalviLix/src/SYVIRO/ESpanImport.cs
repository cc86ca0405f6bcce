/*
 * Span measurement kinds: Unknown 0, OnePoint 1 and TwoPoint 2. Text and None alias Unknown, which
 * is also the default.
 */
using System.ComponentModel;

namespace SYVIRO
{
    public enum ESpanImport
    {
        [Description("Неизвестно")]
        Unknown,
        [Description("Замер в середине пролета")]
        OnePoint,
        [Description("Замер по двум точкам")]
        TwoPoint,
        [Description("Неизвестно")]
        Text = Unknown,
        [Description("Неизвестно")]
        None = Unknown,
    }
}
