using System;
using System.Collections.Generic;

namespace SYVIRO.Calculate.Contract
{
    /// <summary>
    /// Two groups of values are kept here. Points and MidPointTeoreticWire ignore obstacles, while
    /// MidPointWire, MidEarthPoint and the Min values take them into account. LengthToEarth uses
    /// the wire position closest to the ground, and MinLengthToEarth uses the farthest.
    /// </summary>
    public interface IWirePoints
    {
        /// <summary>
        /// Коллекция точек без учета препятствий
        /// </summary>
        IEnumerable<IPointF> Points { get; set; }

        /// <summary>
        /// Координаты максимального провисания без учета препятствий
        /// </summary>
        IPointF MidPointTeoreticWire { get; set; }


        /// <summary>
        /// Координаты максимального провисания с учетом препятствий
        /// </summary>
        IPointF MidPointWire { get; set; }

        /// <summary>
        /// Координаты минимального расстояния до земли или препятствию
        /// </summary>
        IPointF MidEarthPoint { get; set; }

        /// <summary>
        /// Минимальное растояние до препядствия, с учетом точки на земле и
        /// фактического положения провода с минимальным расстоянием до земли
        /// </summary>
        float LengthToEarth { get; set; }


        #region Доп данные для расчетного сечение

        /// <summary>
        /// Координаты minимального провисания с учетом препятствий
        /// </summary>
        IPointF MinPointWire { get; set; }

        /// <summary>
        /// Координаты максимальной длины до земли или препятсвия, следовательно
        /// с точками где провод ближе к земле (для знака минимального прохода)
        /// </summary>
        IPointF MinPointEarth { get; set; }

        /// <summary>
        /// Минимальное растояние до препядствия, с учетом точки на земле и
        /// фактического положения провода с макс расстоянием до земли
        /// </summary>
        float MinLengthToEarth { get; set; }

        /// <summary>
        /// Keyed by Guid; Dictionary.Add throws on a duplicate key, so each key holds one distance.
        /// </summary>
        Dictionary<Guid, float> DistancesOfBarrier { get; set; }

        #endregion
    }
}
