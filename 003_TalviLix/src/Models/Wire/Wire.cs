using System;
using System.Collections.Generic;
using SYVIRO.Calculate.Enums;
using SYVIRO.Models.Base;

namespace SYVIRO.Models
{
    /// <summary>
    /// Провод
    /// </summary>
    public class Wire : IUpdatedEntity<Wire>, IIdEntity<Guid>
    {
        /// <summary>
        /// Идентификатор провода
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Имя типа провода
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Сечение провода со сталью, экв.алюм., мм2
        /// </summary>
        public float SquareSteelRated { get; set; }

        /// <summary>
        /// Сечение провода с алюминием, экв.алюм., мм2
        /// </summary>
        public float SquareAluminiumRated { get; set; }

        /// <summary>
        /// Сечение провода со сталью
        /// </summary>
        public float SquareSteel { get; set; }

        /// <summary>
        /// Сечение провода с алюминием
        /// </summary>
        public float SquareAluminium { get; set; }

        /// <summary>
        /// Диаметр провода, м
        /// </summary>
        public float Diameter { get; set; }

        /// <summary>
        /// Удельное сопротивление при 20 градусах, Ом⋅мм²/м
        /// </summary>
        public float Resistivity20 { get; set; }

        /// <summary>
        /// Удельная масса провода с аллюминием, кг/м³
        /// </summary>
        public float SpecificMassAluminium { get; set; }

        /// <summary>
        /// Удельная масса провода со сталью, кг/м³
        /// </summary>
        public float SpecificMassSteel { get; set; }

        /// <summary>
        /// Разрывное усилие в проводе, кН
        /// </summary>
        public float BrakingForce { get; set; }

        /// <summary>
        /// Идентификатор типа провода
        /// </summary>
        public Guid? TypeWireId { get; set; }
        
        /// <summary>
        /// Тип провода
        /// </summary>
        public virtual TypeWire TypeWire { get; set; }

        /// <summary>
        /// Аварийная температура провода
        /// </summary>
        public float EmergencyHeatingTemperature { get; set; }

        /// <summary>
        /// Допусткаемая температура провода
        /// </summary>
        public float PermissibleHeatingTemperature { get; set; }

        public int? NumberOfCoils { get; set; }

        public float? Ksurface { get; set; }

        public string CoeffBr { get; set; }

        public int? ExternalWiringCount { get; set; }

        public float? ExternalWiringDiameter { get; set; }

        public ESurfaceTypeWire SurfaceType { get; set; }

        /// <summary>
        /// Подключения к линии с данным проводом
        /// </summary>
        public virtual ICollection<ElementTerminalEquipment> ElementTerminals { get; set; }

        /// <summary>
        /// Пролеты воздушной линии с данным проводом
        /// </summary>
        public virtual ICollection<Span> Spans { get; set; }

        /// <summary>
        /// Collections start empty so IsApplyDelete can read Spans.Count on a new object without a
        /// null check.
        /// </summary>
        public Wire()
        {
            ElementTerminals = new HashSet<ElementTerminalEquipment>();
            Spans = new HashSet<Span>();
        }

        /// <summary>
        /// Copies every physical parameter from entity, including the nullable ones, which become
        /// null when entity holds null. On import Name and PermissibleHeatingTemperature keep their
        /// current values. IsChange leaves the same two fields out on import, so an import that
        /// differs only in them is neither applied nor reported. Navigation properties and
        /// collections are not copied.
        /// </summary>
        public void Update(Wire entity, bool isImport = false)
        {
            Id = entity.Id;
            EmergencyHeatingTemperature = entity.EmergencyHeatingTemperature;
            BrakingForce = entity.BrakingForce;
            Diameter = entity.Diameter;
            Resistivity20 = entity.Resistivity20;
            SpecificMassAluminium = entity.SpecificMassAluminium;
            SpecificMassSteel = entity.SpecificMassSteel;
            SquareAluminium = entity.SquareAluminium;
            SquareAluminiumRated = entity.SquareAluminiumRated;
            SquareSteel = entity.SquareSteel;
            SquareSteelRated = entity.SquareSteelRated;
            TypeWireId = entity.TypeWireId;

            NumberOfCoils = entity.NumberOfCoils;
            Ksurface = entity.Ksurface;
            CoeffBr = entity.CoeffBr;
            ExternalWiringCount = entity.ExternalWiringCount;
            ExternalWiringDiameter = entity.ExternalWiringDiameter;
            SurfaceType = entity.SurfaceType;

            if (!isImport)
            {
                Name = entity.Name;
                PermissibleHeatingTemperature = entity.PermissibleHeatingTemperature;
            }
        }

        /// <summary>
        /// A wire may be removed only while no span in Spans refers to it.
        /// </summary>
        public bool IsApplyDelete()
        {
            return Spans.Count == 0;
        }

        public bool IsApplyAdd()
        {
            return true;
        }

        /// <summary>
        /// Compares the fields that Update copies in both modes. Nullable fields use lifted
        /// comparison: null against null is equal, and null against a value is a change. Floats are
        /// compared exactly, and a NaN in any float field reports a change even against itself.
        /// CoeffBr is compared as an ordinal, case-sensitive string.
        /// </summary>
        public bool IsChange(Wire oldEntity, bool isImport = false)
        {
            var isCh = EmergencyHeatingTemperature != oldEntity.EmergencyHeatingTemperature
                || BrakingForce != oldEntity.BrakingForce
                || Diameter != oldEntity.Diameter
                || SquareSteel != oldEntity.SquareSteel
                || SquareAluminium != oldEntity.SquareAluminium
                || SquareSteelRated != oldEntity.SquareSteelRated
                || SquareAluminiumRated != oldEntity.SquareAluminiumRated
                || TypeWireId != oldEntity.TypeWireId
                || NumberOfCoils != oldEntity.NumberOfCoils
                || CoeffBr != oldEntity.CoeffBr
                || ExternalWiringCount != oldEntity.ExternalWiringCount
                || ExternalWiringDiameter != oldEntity.ExternalWiringDiameter
                || Ksurface != oldEntity.Ksurface
                || Resistivity20 != oldEntity.Resistivity20
                || SpecificMassAluminium != oldEntity.SpecificMassAluminium
                || SpecificMassSteel != oldEntity.SpecificMassSteel
                || SurfaceType != oldEntity.SurfaceType;

            // On import the comparison ends here, so Name and PermissibleHeatingTemperature are
            // never considered.
            if (isImport || isCh)
            {
                return isCh;
            }

            return isCh || Name != oldEntity.Name || PermissibleHeatingTemperature != oldEntity.PermissibleHeatingTemperature;
        }
    }
}
