/*
 * Holds one barrier crossed by a span and works out its allowed height from a table of
 * allowable-distance rows. Update and IsChange copy and compare the stored fields, with ReliefId
 * handled apart from the rest. GetAllowableDistanceBarrier keeps the table rows for the span's
 * line voltage class and this barrier's type. It uses FindInterval to pick the span lengths and
 * support lengths on either side of the barrier, then Interpolate to blend the four matching
 * heights into one value.
 */
using GlobalLibrary;
using SYVIRO.Models.Base;
using SYVIRO.Models.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations.Schema;

namespace SYVIRO.Models
{
    public class Barrier : IIdEntity<Guid>, ISpanDependency, IUpdatedEntity<Barrier>
    {
        public Guid Id { get; set; }
        public float DistanceBarrier { get; set; }
        public float HeightBarrier { get; set; }
        public float Altitude { get; set; }
        public float TotalHeight { get; set; }
        public float WireToBarrierHeight { get; set; }

        public Guid? ReliefId { get; set; }
        public virtual Relief Relief { get; set; }

        public Guid SpanId { get; set; }
        public virtual Span Span { get; set; }

        public Guid TypeBarrierId { get; set; }
        public virtual TypeBarrier TypeBarrier { get; set; }

        /// <summary>
        /// Copies every scalar field from entity, Id included, so this instance takes on the source
        /// identity. A ReliefId of Guid.Empty is stored as null, so both mean no relief afterwards.
        /// </summary>
        public void Update(Barrier entity, bool isImport = false)
        {
            Id = entity.Id;
            TypeBarrierId = entity.TypeBarrierId;
            DistanceBarrier = entity.DistanceBarrier;
            HeightBarrier = entity.HeightBarrier;
            Altitude = entity.Altitude;
            TotalHeight = entity.TotalHeight;
            WireToBarrierHeight = entity.WireToBarrierHeight;
            SpanId = entity.SpanId;
            if (entity.ReliefId != null && entity.ReliefId != Guid.Empty)
            {
                ReliefId = entity.ReliefId;
            }
            else
            {
                ReliefId = null;
            }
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
        /// TotalHeight and SpanId take no part in the comparison. ReliefId is checked only when the
        /// five other fields match and isImport is false, so during import a relief change on its
        /// own reports no change.
        /// </summary>
        public bool IsChange(Barrier oldEntity, bool isImport = false)
        {
            bool isChanged = Altitude != oldEntity.Altitude || DistanceBarrier != oldEntity.DistanceBarrier ||
                            TypeBarrierId != oldEntity.TypeBarrierId || WireToBarrierHeight != oldEntity.WireToBarrierHeight
                            || HeightBarrier != oldEntity.HeightBarrier;
            if (isChanged || isImport) 
            {
                return isChanged;
            }
            isChanged = ReliefId != oldEntity.ReliefId;
            
            return isChanged;
        }
        /// <summary>
        /// Returns at most two sorted values from list that enclose value. With fewer than three
        /// entries it returns the whole list sorted, whatever value is. At or beyond either end it
        /// returns the two outermost entries on that side; otherwise the largest entry below value
        /// and the smallest at or above it. For {10, 20, 30}: value 25 gives {20, 30}, 20 gives
        /// {10, 20}, 5 gives {10, 20} and 40 gives {20, 30}.
        /// </summary>
        private List<double> FindInterval(double value, List<double> list)
        {
            if (list == null)
            {
                return new List<double>();
            }
            if (list.Count() < 3)
            {
                return new List<double>(list).OrderBy(x => x).ToList();
            }
            double minValue = list.Min();
            double maxValue = list.Max();
            if (value <= minValue)
            {
                return list.OrderBy(x => x).Take(2).ToList();
            }
            if (value >= maxValue)
            {
                return list.OrderByDescending(x => x).Take(2).OrderBy(x => x).ToList();
            }
            return new List<double>() { list.Where(x => x < value).Max(), list.Where(x => x >= value).Min() };
        }
        /// <summary>
        /// Straight-line interpolation through (x1, y1) and (x2, y2) that also extrapolates: (10,
        /// 2) and (20, 4) give 3 at x 15 and 5 at x 25. Equal x values would divide by zero, so y1
        /// is returned; this happens when a single bracketing value serves as both ends.
        /// </summary>
        private double Interpolate(double x1, double y1, double x2, double y2, double x)
        {
            if (x2 == x1)
            {
                return y1;
            }
            return y1 + ((x - x1) * (y2 - y1) / (x2 - x1));
        }
        /// <summary>
        /// Получить ближные значения высот ограничений из двух пар
        /// </summary>
        public AllowableDistanceBarrier GetAllowableDistanceBarrier(List<AllowableDistanceBarrier> allowBaseBarriers)
        { 
            // Any exception, for example from a null Span, makes the method return null, unlike
            // the missing-row cases below, which return the zero-height default.
            try
            {
                AllowableDistanceBarrier allowBarrier = new AllowableDistanceBarrier()
                {
                    Id = Guid.Empty,
                    VoltageClassId = Span?.Line?.VoltageClassId ?? Guid.Empty,
                    TypeBarrierId = TypeBarrierId,
                    Height = 0, SpanLength = 0, SupportLength = 0,
                    CurrentNorming = EDistanceCurrentNorming.Imax,
                    TemperatureNorming = EDistanceTemperatureNorming.Tmax
                };

                float distanceBarrier = DistanceBarrier;
                // Measures the barrier from the nearer end of the span, so the position never
                // exceeds half the span: in a 300 span a barrier at 250 is treated as 50.
                if (DistanceBarrier > Span.LengthSpan / 2)
                {
                    distanceBarrier = Span.LengthSpan - DistanceBarrier;
                }
                // These stay 0 when a span length has no support-length rows. The lookups then
                // match only a row with support length 0, and otherwise fall back to the row with
                // no support length.
                double before1 = 0, before2 = 0, after1 = 0, after2 = 0; //условно длина и высота ограничительной опоры для одной из граней и высота ограничительной опоры для другой грани пролёта
                //все пары данного ограничения
                var ourTypeBarriers = allowBaseBarriers.Where(m => m.VoltageClassId == allowBarrier.VoltageClassId
                && m.TypeBarrierId == allowBarrier.TypeBarrierId);

                //найдем интервалы длин
                //сформируем список уникальных длин пролётов
                var distincts = ourTypeBarriers.Where(m => m.SpanLength != null).Select(s => s.SpanLength.Value).Distinct().ToList();
                //найдём интервал для нашей длины
                var interval = FindInterval(Span.LengthSpan, distincts);
                //если пар для добавления нет, но нет ограничения для любых других длин и высот - добавяем любую пару
                if (interval.Count == 0)
                {
                    // No row for this voltage class and type has a span length. A row with neither
                    // span nor support length then acts as a catch-all and is returned as is.
                    var other = ourTypeBarriers.FirstOrDefault(m => m.SpanLength == null && m.SupportLength == null);
                    if (other != null)
                    {
                        return other;
                    }
                    return allowBarrier;
                }

                // With a single span length both bounds are equal, so the final interpolation
                // returns h2 unchanged.
                var distinctBefore = interval[0];
                var distinctAfter = distinctBefore;
                if (interval.Count > 1)
                {
                    distinctAfter = interval[1];
                }

                //сформируем список уникальных высот опор для ДО
                var distinctBeforeHeights = ourTypeBarriers.Where(m => m.SpanLength == distinctBefore 
                && m.SupportLength != null).Select(s => s.SupportLength.Value).Distinct().ToList();
                //найдём интервал для нашей высоты
                var intervalBeforeHeights = FindInterval(distanceBarrier, distinctBeforeHeights);
                if (intervalBeforeHeights.Count > 0)
                {
                    // A single support length sets both bounds to it, so the interpolation returns
                    // that row's height.
                    before2 = before1 = intervalBeforeHeights[0];
                }

                if (intervalBeforeHeights.Count > 1)
                {
                    before2 = intervalBeforeHeights[1];
                }
                //сформируем список уникальных высот опор для ПОСЛЕ
                var distinctAfterHeights = ourTypeBarriers.Where(m => m.SpanLength == distinctAfter
                && m.SupportLength != null).Select(s => s.SupportLength.Value).Distinct().ToList();
                //найдём интервал для нашей высоты
                var intervalAfterHeights = FindInterval(distanceBarrier, distinctAfterHeights);
                if (intervalAfterHeights.Count > 0)
                {
                    after2 = after1 = intervalAfterHeights[0];
                }
                if (intervalAfterHeights.Count > 1)
                {
                    after2 = intervalAfterHeights[1];
                }

                // Each corner is the row at that exact span and support length, or else the row
                // for that span length with no support length.
                AllowableDistanceBarrier b1Interval = ourTypeBarriers.FirstOrDefault(x => x.SpanLength == distinctBefore && x.SupportLength == before1);
                if (b1Interval == null)
                {
                    b1Interval = ourTypeBarriers.FirstOrDefault(x => x.SpanLength == distinctBefore && x.SupportLength == null);
                }
                AllowableDistanceBarrier b2Interval = ourTypeBarriers.FirstOrDefault(x => x.SpanLength == distinctBefore && x.SupportLength == before2);
                if (b2Interval == null)
                {
                    b2Interval = ourTypeBarriers.FirstOrDefault(x => x.SpanLength == distinctBefore && x.SupportLength == null);
                }
                AllowableDistanceBarrier a1Interval = ourTypeBarriers.FirstOrDefault(x => x.SpanLength == distinctAfter && x.SupportLength == after1);
                if (a1Interval == null)
                {
                    a1Interval = ourTypeBarriers.FirstOrDefault(x => x.SpanLength == distinctAfter && x.SupportLength == null);
                }
                AllowableDistanceBarrier a2Interval = ourTypeBarriers.FirstOrDefault(x => x.SpanLength == distinctAfter && x.SupportLength == after2);
                if (a2Interval == null)
                {
                    a2Interval = ourTypeBarriers.FirstOrDefault(x => x.SpanLength == distinctAfter && x.SupportLength == null);
                }

                double beforeHeightA1 = b1Interval?.Height ?? -1;
                double beforeHeightA2 = b2Interval?.Height ?? -1;
                double afterHeightD1 = a1Interval?.Height ?? -1;
                double afterHeightD2 = a2Interval?.Height ?? -1;

                // If any corner is missing, the method skips interpolation and returns the
                // zero-height default.
                if (beforeHeightA1 < 0 || beforeHeightA2 < 0 || afterHeightD1 < 0 || afterHeightD2 < 0)
                {
                    return allowBarrier;
                }

                // h2 and h4 interpolate over support length at the lower and upper span lengths,
                // and h_d interpolates them over the actual span length. Example: span lengths 200
                // and 300, support lengths 30 and 50, heights 6 and 8 at 200, 8 and 10 at 300. A
                // 250 span with the barrier 40 from its nearer end gives h2 7, h4 9 and Height 8.
                var h2 = Interpolate(before1, beforeHeightA1, before2, beforeHeightA2, distanceBarrier);
                var h4 = Interpolate(after1, afterHeightD1, after2, afterHeightD2, distanceBarrier);
                var h_d = Interpolate(distinctBefore, h2, distinctAfter, h4, Span.LengthSpan);
                allowBarrier.Height = h_d;
                // The other fields, Id included, come from the upper-span, upper-support corner,
                // so the result names that row but carries the interpolated height.
                allowBarrier.SpanLength = a2Interval.SpanLength;
                allowBarrier.SupportLength = a2Interval.SupportLength;
                allowBarrier.TemperatureNorming = a2Interval.TemperatureNorming;
                allowBarrier.CurrentNorming = a2Interval.CurrentNorming;
                allowBarrier.Id = a2Interval.Id;
                return allowBarrier;
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
