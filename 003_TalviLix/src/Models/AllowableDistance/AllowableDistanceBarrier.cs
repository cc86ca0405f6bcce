/*
 * Holds one allowable-distance entry keyed by voltage class and barrier type, with optional
 * height, span and support lengths and two norming modes. Update copies every stored value, Id
 * included, from another instance. IsChange compares the same values except Id, so a caller can
 * test for a difference before applying one. Adding and deleting are always permitted.
 */
using SYVIRO.Models.Base;
using SYVIRO.Models.Enums;
using System;

namespace SYVIRO.Models
{
    public class AllowableDistanceBarrier : IAllowableDistance, IIdEntity<Guid>, IUpdatedEntity<AllowableDistanceBarrier>
    {
        public Guid Id { get; set; }
        public Guid VoltageClassId { get; set; }
        public Guid TypeBarrierId { get; set; }
        public double? Height { get; set; }
        public double? SpanLength { get; set; }
        public double? SupportLength { get; set; }
        public EDistanceCurrentNorming CurrentNorming { get; set; }
        public EDistanceTemperatureNorming TemperatureNorming { get; set; }

        public virtual TypeBarrier TypeBarrier { get; set; }
        public virtual VoltageClass VoltageClass { get; set; }

        /// <summary>
        /// Only the foreign-key ids are copied, not the TypeBarrier and VoltageClass navigation
        /// objects, and isImport is ignored.
        /// </summary>
        public void Update(AllowableDistanceBarrier entity, bool isImport = false)
        {
            Id = entity.Id;
            VoltageClassId = entity.VoltageClassId;
            TypeBarrierId = entity.TypeBarrierId;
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
        /// The nullable doubles compare exactly, and null equals only null, so 3.0 against null or
        /// 3.0 against 3.0000001 both count as a change.
        /// </summary>
        public bool IsChange(AllowableDistanceBarrier oldEntity, bool isImport = false)
        {
            return VoltageClassId != oldEntity.VoltageClassId 
                || TypeBarrierId != oldEntity.TypeBarrierId 
                || Height != oldEntity.Height
                || SupportLength != oldEntity.SupportLength
                || SpanLength != oldEntity.SpanLength
                || CurrentNorming != oldEntity.CurrentNorming
                || TemperatureNorming != oldEntity.TemperatureNorming;
        }
    }
}
