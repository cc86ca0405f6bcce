/*
 * Holds one allowable-distance entry keyed by voltage class and terrain type, with optional
 * height, span and support lengths and two norming modes. Update overwrites every stored value, Id
 * included, from another instance. IsChange checks the same values except Id, which lets callers
 * find a difference before copying. Add and delete are always allowed.
 */
using SYVIRO.Models.Base;
using SYVIRO.Models.Enums;
using System;

namespace SYVIRO.Models
{
    public class AllowableDistanceGround : IAllowableDistance, IIdEntity<Guid>,  IUpdatedEntity<AllowableDistanceGround>
    {
        public Guid Id { get; set; }
        public double? Height { get; set; }
        public double? SpanLength { get; set; }
        public double? SupportLength { get; set; }
        public Guid TypeTerrainId { get; set; }
        public virtual TypeTerrain TypeTerrain { get; set; }
        public Guid VoltageClassId { get; set; }
        public virtual VoltageClass VoltageClass { get; set; }
        public EDistanceCurrentNorming CurrentNorming { get; set; }
        public EDistanceTemperatureNorming TemperatureNorming { get; set; }

        /// <summary>
        /// The TypeTerrain and VoltageClass navigation objects are left as they are; only their ids
        /// are taken, and isImport has no effect.
        /// </summary>
        public void Update(AllowableDistanceGround entity, bool isImport = false)
        {
            Id = entity.Id;
            VoltageClassId = entity.VoltageClassId;
            TypeTerrainId = entity.TypeTerrainId;
            Height = entity.Height;
            SupportLength = entity.SupportLength;
            SpanLength = entity.SpanLength;
            CurrentNorming = entity.CurrentNorming;
            TemperatureNorming = entity.TemperatureNorming;
        }

        public bool IsApplyDelete()
        {
            return true;
        }

        public bool IsApplyAdd()
        {
            return true;
        }

        /// <summary>
        /// Nullable lengths use lifted equality: null vs null is unchanged, null vs 10.0 is a
        /// change, and any tiny numeric difference also counts.
        /// </summary>
        public bool IsChange(AllowableDistanceGround oldEntity, bool isImport = false)
        {
            return VoltageClassId != oldEntity.VoltageClassId
                || TypeTerrainId != oldEntity.TypeTerrainId
                || Height != oldEntity.Height
                || SupportLength != oldEntity.SupportLength
                || SpanLength != oldEntity.SpanLength
                || CurrentNorming != oldEntity.CurrentNorming
                || TemperatureNorming != oldEntity.TemperatureNorming;
        }
    }
}
