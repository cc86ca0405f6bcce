/*
 * Stores a wind correction factor for a height within one terrain type, with the add, update and
 * change-check methods its interfaces require.
 */
using SYVIRO.Models.Base;
using System;

namespace SYVIRO.Models
{
    /// <summary>
    /// Поправочный коэффициент на ветер
    /// </summary>
    public class CorrectionFactorWind : IIdEntity<Guid>, IUpdatedEntity<CorrectionFactorWind>
    {
        /// <summary>
        /// Id
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Высота
        /// </summary>
        public float Height { get; set; }
        /// <summary>
        /// Фактор
        /// </summary>
        public float Factor { get; set; }
        /// <summary>
        /// Тип местности
        /// </summary>
        public Guid TypeTerrainForWindId { get; set; }
        /// <summary>
        /// Тип местности
        /// </summary>
        public virtual TypeTerrainForWind TypeTerrainForWind { get; set; }
        /// <summary>
        /// Copies height, factor and terrain type but not Id, so the target keeps its own identity.
        /// </summary>
        public void Update(CorrectionFactorWind entity, bool isImport = false)
        {
            Height = entity.Height;
            Factor = entity.Factor;
            TypeTerrainForWindId = entity.TypeTerrainForWindId;
        }

        /// <summary>
        /// Deletion and addition are never refused.
        /// </summary>
        public bool IsApplyDelete()
        {
            return true;
        }

        public bool IsApplyAdd()
        {
            return true;
        }

        /// <summary>
        /// Reports a change when any of the three fields that Update copies differs. The floats are
        /// compared exactly, so even a tiny difference counts.
        /// </summary>
        public bool IsChange(CorrectionFactorWind oldEntity, bool isImport = false)
        {
            return Height != oldEntity.Height || Factor != oldEntity.Factor ||
                TypeTerrainForWindId != oldEntity.TypeTerrainForWindId;
        }
    }
}
