using SYVIRO.Calculate.Enums;
using System;

namespace SYVIRO.Calculate.Contract
{
    /// <summary>
    /// Units follow the notes: mm2 for sections, mm for diameter, Ohm*mm2/m at 20'C for
    /// Resistivity20. Resistance is resistivity times length over section, e.g. 0.0283 * 1000 m /
    /// 120 mm2 ≈ 0.236 Ohm per km.
    /// </summary>
    public interface IWire
    {
        Guid ID { get; set; }
        string NameWire { get; set; }
        /// <summary>
        /// ITerminalEquipment declares the same two temperature names, so keep their units
        /// consistent.
        /// </summary>
        float EmergencyHeatingTemperature { get; set; }
        float PermissibleHeatingTemperature { get; set; }

        /// <summary>
        /// Сечение стали Fс расч (мм2) - расчётное сечение стального сердечника
        /// </summary>
        float SquareSteelRated { get; set; }

        /// <summary>
        /// Сечение алюм. Fа расч (мм2) - расчётное сечение алюминиевых проводов
        /// </summary>
        float SquareAluminiumRated { get; set; }

        /// <summary>
        /// Фактическое сечение стали (мм2)
        /// </summary>
        float SquareSteel { get; set; }

        /// <summary>
        /// Фактическое сечение алюминия (мм2)
        /// </summary>
        float SquareAluminium { get; set; }

        /// <summary>
        /// Диаметр провода (мм)
        /// </summary>
        float DiameterWire { get; set; }

        /// <summary>
        /// Удельное электрическое сопротивление провода при 20'С (Ом*мм2/м)
        /// </summary>
        float Resistivity20 { get; set; }

        /// <summary>
        /// Удельная масса алюминия (кг/м3)
        /// </summary>
        float SpecificMassAluminium { get; set; }

        /// <summary>
        /// Удельная масса стали (кг/м3)
        /// </summary>
        float SpecificMassSteel { get; set; }

        /// <summary>
        /// ТКС
        /// </summary>
        float B { get; set; }

        float BrakingForce { get; set; }

        ETypeWire TypeWire { get; set; }

        int NumberOfCoils { get; set; }

        /// <summary>
        /// Коэффициент, учитывающий состояние поверхности провода Ksurface=1 для провода в хорошем состоянии
        /// </summary>
        float? Ksurface { get; set; }

        /// <summary>
        /// Количество внешних проводов
        /// </summary>
        int? ExternalWiringCount { get; set; }

        /// <summary>
        /// Диаметр внешних проводов
        /// </summary>
        float? ExternalWiringDiameter { get; set; }

        /// <summary>
        /// Тип поверхности провода: стандартный (по умолчанию) или гладкий и непроводящий ток.
        /// </summary>
        ESurfaceTypeWire SurfaceType { get; set; }
        
        /// <summary>
        /// Br is a method rather than a stored field, so its result can change with Tpr.
        /// </summary>
        float Br(float Tpr);
        /// <summary>
        /// DiameterWireEquivalent has only a getter, so it must come from the implementation, not
        /// from callers.
        /// </summary>
        float DiameterWireEquivalent { get; }

    }



}
