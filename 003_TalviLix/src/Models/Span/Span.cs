using System;
using System.Collections.Generic;
using SYVIRO.Models.Base;
using SYVIRO.Models.Enums;

namespace SYVIRO.Models
{
    /// <summary>
    /// Пролет воздушной линии
    /// </summary>
    public class Span : IIdEntity<Guid>, IUpdatedEntity<Span>
    {
        /// <summary>
        /// Идентификатор пролета
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Номер опоры, с которой начинается пролет
        /// </summary>
        public string NumberSupport1 { get; set; }

        /// <summary>
        /// Номер опоры, на котором заканчивается пролет
        /// </summary>
        public string NumberSupport2 { get; set; }

        /// <summary>
        /// Количество проводов в фазе
        /// </summary>
        public int CountWire { get; set; }

        /// <summary>
        /// Длина пролета
        /// </summary>
        public float LengthSpan { get; set; }

        /// <summary>
        /// Высота над уровнем моря начальной опоры
        /// </summary>
        public float Altitude1 { get; set; }

        /// <summary>
        /// Высота над уровнем моря конечной опоры
        /// </summary>
        public float Altitude2 { get; set; }

        /// <summary>
        /// Высота начального крепления провода
        /// </summary>
        public float HeightSupport1 { get; set; }

        /// <summary>
        /// Высота конечного крепления провода
        /// </summary>
        public float HeightSupport2 { get; set; }

        /// <summary>
        /// Ориентация трассы воздушной линии
        /// </summary>
        public float OrientationSpan { get; set; }

        /// <summary>
        /// Географическая широта, град
        /// </summary>
        public float GeographicLatitude { get; set; }

        /// <summary>
        /// Район по гололеду
        /// </summary>
        public EIceRegion IndexAreaIce { get; set; }

        /// <summary>
        /// Район по чрезмерному ветру
        /// </summary>
        public EWindRegion IndexAreaDownWind { get; set; }

        /// <summary>
        /// Номер, по-порядку для упорядоченного вывода объектов
        /// </summary>
        public int SortNumber { get; set; }

        /// <summary>
        /// Фаза
        /// </summary>
        public string Phase { get; set; }


        /// <summary>
        /// Идентификатор линии
        /// </summary>
        public Guid LineId { get; set; }

        /// <summary>
        /// Линия электропередачи
        /// </summary>
        public virtual Line Line { get; set; }

        /// <summary>
        /// Идентификатор провода
        /// </summary>
        public Guid WireId { get; set; }

        /// <summary>
        /// Провод
        /// </summary>
        public virtual Wire Wire { get; set; }

        /// <summary>
        /// Идентификатор типа местности
        /// </summary>
        public Guid TypeTerrainId { get; set; }

        /// <summary>
        /// Тип местности
        /// </summary>
        public virtual TypeTerrain TypeTerrain { get; set; }

        /// <summary>
        /// Идентификатор типа местности для ветровой нагрузки
        /// </summary>
        public Guid TypeTerrainForWindId { get; set; }

        /// <summary>
        /// Тип местности для ветровой нагрузки
        /// </summary>
        public virtual TypeTerrainForWind TypeTerrainForWind { get; set; }

        /// <summary>
        /// Температура высчитанная в справочнике норматив
        /// </summary>
        public float? TemperatureNormingValue { get; set; }

        /// <summary>
        /// Препятствия на пролете
        /// </summary>
        public virtual ICollection<Barrier> Barriers { get; set; }

        /// <summary>
        /// Измерения пролета
        /// </summary>
        public virtual ICollection<MeteringCondition> MeteringConditions { get; set; }

        /// <summary>
        /// Рельеф пролета
        /// </summary>
        public virtual ICollection<Relief> Reliefs { get; set; }

        /// <summary>
        /// Every collection starts as an empty HashSet so a new span can be counted or added to
        /// without a null check. HashSet also drops an item added twice, by the element type's
        /// equality.
        /// </summary>
        public Span()
        {
            Barriers = new HashSet<Barrier>();
            MeteringConditions = new HashSet<MeteringCondition>();
            Reliefs = new HashSet<Relief>();
        }

        /// <summary>
        /// Copies the scalar values and foreign key ids of entity onto this span, Id included.
        /// Navigation properties and the Barriers, MeteringConditions and Reliefs collections are
        /// left as they are, so a related line, wire or terrain type changes only through its id.
        /// isImport has no effect here: the same fields, SortNumber among them, are copied in both
        /// modes.
        /// </summary>
        public void Update(Span entity, bool isImport = false)
        {
            Id = entity.Id;
            LineId = entity.LineId;
            TypeTerrainForWindId = entity.TypeTerrainForWindId;
            IndexAreaDownWind = entity.IndexAreaDownWind;
            IndexAreaIce = entity.IndexAreaIce;
            TypeTerrainId = entity.TypeTerrainId;
            SortNumber = entity.SortNumber;
            WireId = entity.WireId;
            CountWire = entity.CountWire;
            NumberSupport1 = entity.NumberSupport1;
            NumberSupport2 = entity.NumberSupport2;
            Phase = entity.Phase;
            GeographicLatitude = entity.GeographicLatitude;
            OrientationSpan = entity.OrientationSpan;
            HeightSupport1 = entity.HeightSupport1;
            HeightSupport2 = entity.HeightSupport2;
            Altitude1 = entity.Altitude1;
            Altitude2 = entity.Altitude2;
            LengthSpan = entity.LengthSpan;
            IndexAreaIce = entity.IndexAreaIce;
            IndexAreaDownWind = entity.IndexAreaDownWind;
            TemperatureNormingValue = entity.TemperatureNormingValue;
        }

        /// <summary>
        /// A span may always be removed, whatever barriers, measurements or relief points it holds.
        /// </summary>
        public bool IsApplyDelete()
        {
            return true;
        }

        /// <summary>
        /// Adding a span has no precondition.
        /// </summary>
        public bool IsApplyAdd()
        {
            return true;
        }

        /// <summary>
        /// Reports whether this span's values differ from oldEntity. Floats are compared exactly,
        /// so 12.5 against 12.500001 counts as a change. SortNumber counts only outside import: an
        /// imported span that differs from the stored one in order alone is reported unchanged.
        /// </summary>
        public bool IsChange(Span oldEntity, bool isImport = false)
        {
            var isCh = Altitude1 != oldEntity.Altitude1 ||
            Altitude2 != oldEntity.Altitude2 ||
            HeightSupport1 != oldEntity.HeightSupport1 ||
            HeightSupport2 != oldEntity.HeightSupport2 ||
            CountWire != oldEntity.CountWire ||
            WireId != oldEntity.WireId ||
            TypeTerrainId != oldEntity.TypeTerrainId ||
            Phase != oldEntity.Phase ||
            LengthSpan != oldEntity.LengthSpan ||
            GeographicLatitude != oldEntity.GeographicLatitude ||
            IndexAreaDownWind != oldEntity.IndexAreaDownWind ||
            IndexAreaIce != oldEntity.IndexAreaIce ||
            IndexAreaDownWind != oldEntity.IndexAreaDownWind ||
            OrientationSpan != oldEntity.OrientationSpan ||
            TemperatureNormingValue != oldEntity.TemperatureNormingValue ||
            NumberSupport1 != oldEntity.NumberSupport1 ||
            NumberSupport2 != oldEntity.NumberSupport2 ||
            TypeTerrainForWindId != oldEntity.TypeTerrainForWindId;

            // When any listed field differs, the answer is true in both modes. When none differs
            // and this is an import, returning here keeps SortNumber out of the result.
            if (isCh || isImport)
            {
                return isCh;
            }

            return isCh || SortNumber != oldEntity.SortNumber;
        }

        /// <summary>
        /// Display name built from the two support numbers and, when present, the trimmed phase.
        /// Example: "12", "13" and " A " give "12 - 13 / A". A null support number concatenates as
        /// an empty string, giving " - 13". A phase that is null, empty or only whitespace is left
        /// out.
        /// </summary>
        public string GetName()
        {
            string name = NumberSupport1 + " - " + NumberSupport2;

            if (!string.IsNullOrEmpty(Phase) && Phase.Trim().Length > 0)
            {
                name += " / " + Phase.Trim();
            }

            return name;
        }
    }
}
