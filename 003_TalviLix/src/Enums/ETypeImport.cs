/*
 * Kinds of import source, implicitly numbered 0 to 8 from Wire to DelphiDb. Every member after
 * DelphiDb is an alias that reuses one of those numbers and its description, so a stored int
 * round-trips only to the first nine names.
 */
using System;

namespace SYVIRO.Models.Enums
{
    public enum ETypeImport
    {
        [System.ComponentModel.Description("Провод")]
        Wire,
        [System.ComponentModel.Description("Линия")]
        Line,
        [System.ComponentModel.Description("Пролет")]
        Span,
        [System.ComponentModel.Description("Класс напряжения")]
        VoltageClass,
        [System.ComponentModel.Description("Подразделение")]
        Dc,
        [System.ComponentModel.Description("Допустимые габариты")]
        AllowDistance,
        [System.ComponentModel.Description("Концевое оборудование")]
        Equipment,
        [System.ComponentModel.Description("Концевое оборудование линии")]
        LineEquipment,
        /// <summary>
        /// DelphiDb is 8, the highest value, and no alias points to it.
        /// </summary>
        [System.ComponentModel.Description("База ПК версии")]
        DelphiDb,
        /// <summary>
        /// Aliases parse to their targets; for example, Enum.Parse of "Spans" or "Импорт_пролетов"
        /// gives Span (2). ToString on a shared value may return any of its names, so do not
        /// persist or compare the name strings.
        /// </summary>
        [System.ComponentModel.Description("Провод")]
        Import = Wire,
        [System.ComponentModel.Description("Линия")]
        Lines = Line,
        [System.ComponentModel.Description("Линия")]
        LineRegion = Line,
        [System.ComponentModel.Description("Линия")]
        ApplyFile = Line,
        [System.ComponentModel.Description("Пролет")]
        Spans = Span,
        [System.ComponentModel.Description("Пролет")]
        Импорт_пролетов = Span,
        [System.ComponentModel.Description("Класс напряжения")]
        TypeLine = VoltageClass,
        [System.ComponentModel.Description("Подразделение")]
        Department = Dc,
        [System.ComponentModel.Description("Допустимые габариты")]
        DistanceInfo = AllowDistance,
        /// <summary>
        /// None aliases AllowDistance (5), not 0, so a default ETypeImport reads as Wire (0) rather
        /// than None.
        /// </summary>
        [System.ComponentModel.Description("Допустимые габариты")]
        None = AllowDistance,
        [System.ComponentModel.Description("Концевое оборудование")]
        EndEquipment = Equipment,
        [System.ComponentModel.Description("Концевое оборудование")]
        TerminalEquipmentDtn = Equipment,
        [System.ComponentModel.Description("Концевое оборудование линии")]
        EndEquipmentLine = LineEquipment
    }
}
