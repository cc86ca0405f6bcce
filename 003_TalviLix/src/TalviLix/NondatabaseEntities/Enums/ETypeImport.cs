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
        [System.ComponentModel.Description("База ПК версии")]
        DelphiDb
    }
}
