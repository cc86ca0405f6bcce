/*
 * Ignore targets with implicit values 0 to 2; Dispatch aliases Dc, so both names share value 2 and
 * its description.
 */
using System;

namespace SYVIRO.Models
{
    public enum ETypeIgnore
    {
        [System.ComponentModel.Description("Линия")]
        Line,
        [System.ComponentModel.Description("Пролет")]
        Span,
        [System.ComponentModel.Description("Подразделение")]
        Dc,
        [System.ComponentModel.Description("Подразделение")]
        Dispatch = Dc
    }
}
