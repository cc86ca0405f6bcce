/*
 * Lookup-or-create helpers and span builders for the partial Import class. Names are compared
 * after GetClearText and ToUpper. The voltage, department and equipment lookups also search the
 * context's Local cache, so an item staged by an earlier row of the same import is found instead
 * of being added twice. CreateSpan, ImportReliefSpan and ImportBarrierSpan build a Span graph from
 * one record and reuse ids from an existing span, so a re-import lines up with records already
 * stored. They read the static lists Wires, TypeTerrains, TypeAirs and TypeBarriers, which must be
 * loaded first. Failures are logged, then either thrown as InvalidImportException or returned as
 * null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using DbCustomLogger.Models;
using GlobalLibrary;
using Microsoft.EntityFrameworkCore;
using Microsoft.SqlServer.Server;
using MvlHelper;
using SYVIRO.Models;
using SYVIRO.Models.BussinessModels;
using SYVIRO.Models.CustomException;
using SYVIRO.Models.Enums;

namespace SYVIRO.Data.Import
{
    /// <summary>
    /// Общие справочники и поиск связанных записей для импорта
    /// </summary>
    static partial class Import
    {
        private const float _permissibleHeatingTemperature = 70;
        private const float _emergencyHeatingTemperature = 90;
        private const float _coeffTempResistance = 0.00403f;

        private static readonly Regex _findSpanLength = new Regex(@"пролет\w*\s+(?:до\s+)?(\d+(?:[.,]\d+)?)\s*м", RegexOptions.IgnoreCase);
        private static readonly Regex _findSupportLength = new Regex(@"опор\w*\s+(?:до\s+)?(\d+(?:[.,]\d+)?)\s*м", RegexOptions.IgnoreCase);
        private static readonly Regex rNameToNameFrom = new Regex(@"^(?:ВЛ\s*\d+\s*кВ\s+)?(.+?)\s*(\s-\s|–|—)\s*(.+)$", RegexOptions.IgnoreCase);
        private static readonly Regex uniqueIdLine = new Regex(@"^[0-9A-Za-z-]+$");
        /// <summary>
        /// The separator may be a Latin x, a Cyrillic х, × or *; for example, "2х РЛНД" captures
        /// "2" and "РЛНД".
        /// </summary>
        private static readonly Regex _countPrefix = new Regex(@"^(\d+)\s*[xх×*]\s*(.+)$", RegexOptions.IgnoreCase);

        // справочники, загружаемые в начале импорта пролетов
        private static IList<TypeBarrier> TypeBarriers;
        /// <summary>
        /// These lists are static, so every import in the process shares whatever set was loaded
        /// last. CreateSpan reads Wires, TypeTerrains and TypeAirs, and ImportBarrierSpan reads
        /// TypeBarriers, each without a null check.
        /// </summary>
        private static IList<TypeTerrain> TypeTerrains;
        private static IList<TypeAirPolution> TypeAirs;
        private static IList<Wire> Wires;

        /// <summary>
        /// Строки текстового файла с разделителем табуляции в записи, колонки по заголовку
        /// </summary>
        private static IList<SqlDataRecord> ToDataRecord(string header, string[] rows)
        {
            // A blank header cell gets the name "Column" plus its index; for example, a blank
            // third header becomes "Column2".
            var names = header.Split('\t');
            var meta = names.Select((x, i) => new SqlMetaData(x.Trim().IsEmpty() ? "Column" + i : x.Trim(), SqlDbType.NVarChar, -1)).ToArray();
            var result = new List<SqlDataRecord>();
            // Blank lines, such as the one left by a trailing newline in GetFileLines, produce no
            // record.
            foreach (var row in rows.Where(x => x.IsNotEmpty()))
            {
                var record = new SqlDataRecord(meta);
                var cells = row.Split('\t');
                // Cells beyond the header width are dropped, and missing or empty cells become
                // DBNull.
                for (var i = 0; i < meta.Length; i++)
                {
                    if (i < cells.Length && cells[i].IsNotEmpty()) record.SetString(i, cells[i].Trim());
                    else record.SetDBNull(i);
                }
                result.Add(record);
            }
            return result;
        }

        private static TypeWire ImportTypeWire(string name, Guid updateToken, MVLContext db)
        {
            var text = name.GetClearText().ToUpper();
            // The whole TypeWires table is loaded untracked and matched in memory, by either Brand
            // or Name.
            return db.TypeWires.AsNoTracking().ToList().FirstOrDefault(x => x.Brand.GetClearText().ToUpper() == text || x.Name.GetClearText().ToUpper() == text);
        }

        private static string GetWireName(Wire wire, TypeWire typeWire)
        {
            // For example, brand "AC" with rated sections 70.2 and 11.0 gives "AC 70/11".
            // Math.Round rounds halves to the even number, so 70.5 gives 70.
            return typeWire.Brand + " " + Math.Round(wire.SquareAluminiumRated) + "/" + Math.Round(wire.SquareSteelRated);
        }

        /// <summary>
        /// Диаметр круга, площадь которого равна сечению провода, см
        /// </summary>
        private static float CalcDiametrWire(float squareAluminium, float squareSteel)
        {
            // This computes d = sqrt(4 * (Sa + Ss) / π), divided by 10 and rounded to 3 decimals.
            // For a total section of 78.54 the root is 10, and the result is 1.0.
            return (float)Math.Round(Math.Sqrt(4 * (squareAluminium + squareSteel) / Math.PI) / 10, 3);
        }

        /// <summary>
        /// Класс напряжения по наименованию ("110" или "110 кВ"), при разрешении добавляется
        /// </summary>
        private static VoltageClass ImportVoltageClass(string name, bool isAdd, Guid updateToken, MVLContext db)
        {
            // Only the first number in the text is used; for example, "110 кВ" gives 110. Text
            // with no digits gives an empty match, which leads to the null return below.
            var value = Regex.Match(name.GetClearText(), @"\d+(?:[.,]\d+)?").Value.ToDoubleNull();
            if (!value.HasValue) return null;
            // The Local cache is searched first, so a class added by an earlier row of this import
            // is found before the database is queried. Values within 0.001 count as equal.
            var voltage = db.VoltageClasses.Local.FirstOrDefault(x => Math.Abs(x.Name - value.Value) < 0.001)
                ?? db.VoltageClasses.FirstOrDefault(x => Math.Abs(x.Name - value.Value) < 0.001);
            if (voltage == null && isAdd)
            {
                voltage = new VoltageClass { Id = Guid.NewGuid(), Name = (float)value.Value };
                db.VoltageClasses.Add(voltage);
                Logger.AddLogImportAsync("Добавлен класс напряжения " + voltage.Name, ETypeImport.VoltageClass, EResultImport.Success, updateToken);
            }
            return voltage;
        }

        private static Dc FindDc(string name, Guid? parentId, MVLContext db)
        {
            var text = name.GetClearText().ToUpper();
            // Staged departments come first, then an untracked snapshot of the table, so a staged
            // entity wins. A null parentId matches a department under any parent.
            return db.Dcs.Local.Concat(db.Dcs.AsNoTracking().ToList())
                .FirstOrDefault(x => x.Name.GetClearText().ToUpper() == text && (parentId == null || x.ParentID == parentId));
        }

        /// <summary>
        /// Подразделение верхнего уровня (МЭС), новое добавляется в корень дерева
        /// </summary>
        private static Dc ImportDc(string name, bool isAdd, Guid updateToken, MVLContext db)
        {
            return ImportDc(name, null, isAdd, updateToken, db);
        }

        /// <summary>
        /// Подразделение (ПМЭС) в составе родительского, новое добавляется к нему
        /// </summary>
        private static Dc ImportDc(string name, Dc parent, bool isAdd, Guid updateToken, MVLContext db)
        {
            if (name.IsEmpty()) return null;
            // A name is first looked for under the given parent. If a parent was given and nothing
            // matches, a department of that name under any parent is accepted.
            var dc = FindDc(name, parent?.Id, db) ?? (parent == null ? null : FindDc(name, null, db));
            if (dc == null && isAdd)
            {
                // Without a parent, the new department is placed under GuideHelper.Dc.IA.
                dc = new Dc { Id = Guid.NewGuid(), Name = name.GetClearText(), ParentID = parent?.Id ?? GuideHelper.Dc.IA };
                db.Dcs.Add(dc);
                Logger.AddLogImportAsync("Добавлено подразделение " + dc.Name, ETypeImport.Dc, EResultImport.Success, updateToken);
            }
            return dc;
        }

        /// <summary>
        /// Оборудование по наименованию (с числом в начале "2х..."), току и напряжению; при разрешении добавляется
        /// </summary>
        private static TerminalEquipment ImportEquipment(string name, string current, string tension, bool isImportTerminal, bool isImportVoltage,
            ref int count, Guid updateToken, MVLContext db, Guid typeEquipmentId = default)
        {
            var text = NameAndCount(name, ref count);
            var a = current.ToInt();
            // Staged equipment is combined with the whole table, which is loaded tracked. An A
            // value of 0 makes the current filter match any equipment.
            var equipments = db.TerminalEquipments.Local.Concat(db.TerminalEquipments.ToList())
                .Where(x => x.Name.GetClearText().ToUpper() == text.ToUpper() && (a == 0 || x.A == a)).ToList();
            // With no type given, the first match of any type is used.
            var equipment = typeEquipmentId == default ? equipments.FirstOrDefault() : equipments.FirstOrDefault(x => x.TypeTerminalEquipmentId == typeEquipmentId);
            // A new record is created only when creation is allowed, a type is given, the name is
            // not empty and a voltage class is found; otherwise null is returned.
            if (equipment == null && isImportTerminal && typeEquipmentId != default && text.IsNotEmpty())
            {
                var voltage = ImportVoltageClass(tension, isImportVoltage, updateToken, db);
                if (voltage == null) return null;
                equipment = new TerminalEquipment { Id = Guid.NewGuid(), Name = text, A = a, VoltageClassId = voltage.Id, TypeTerminalEquipmentId = typeEquipmentId };
                db.TerminalEquipments.Add(equipment);
                Logger.AddLogImportAsync("Добавлено концевое оборудование " + text, ETypeImport.Equipment, EResultImport.Success, updateToken);
            }
            return equipment;
        }

        /// <summary>
        /// Провод ошиновки по наименованию
        /// </summary>
        private static Wire ImportWire(string name, string lineName, Guid updateToken, ref int count)
        {
            var text = NameAndCount(name, ref count);
            using (var db = new MVLContext())
            {
                // A separate short-lived context is used, so the returned Wire is not tracked by
                // the caller's context.
                return db.Wires.AsNoTracking().ToList().FirstOrDefault(x => x.Name.GetClearText().ToUpper() == text.ToUpper());
            }
        }

        /// <summary>
        /// Наименование без числа в начале ("2х РЛНД" - 2 шт.), число уходит в count
        /// </summary>
        private static string NameAndCount(string name, ref int count)
        {
            // For example, "3 x ОПН" sets count to 3 and returns "ОПН". Without a prefix, count is
            // left as the caller set it.
            var prefix = _countPrefix.Match(name.GetClearText());
            if (!prefix.Success) return name.GetClearText();
            count = prefix.Groups[1].Value.ToInt(1);
            return prefix.Groups[2].Value.Trim();
        }

        /// <summary>
        /// Номера опор из обозначения пролета "1-2"
        /// </summary>
        private static void GetSupportNumber(string id, Guid updateToken, ref string number1, ref string number2)
        {
            // "12-13" gives "12" and "13". Values such as "12", "1-2-3", "-5" or null are logged
            // and then thrown as InvalidImportException.
            var numbers = (id ?? "").Split('-');
            if (numbers.Length != 2 || numbers[0].IsEmpty() || numbers[1].IsEmpty())
            {
                Logger.AddLogImportAsync("Не удалось определить номера опор пролета " + id, ETypeImport.Span, EResultImport.Error, updateToken);
                throw new InvalidImportException("Не удалось определить номера опор пролета " + id + ";");
            }
            number1 = numbers[0].Trim();
            number2 = numbers[1].Trim();
        }

        /// <summary>
        /// Значение перечисления по его описанию (без учета регистра), иначе значение по умолчанию
        /// </summary>
        internal static TEnum FromDescription<TEnum>(object value) where TEnum : struct, Enum
        {
            var text = value.GetClearText().ToUpper();
            // An unmatched text yields default(TEnum), which cannot be told apart from a member
            // whose value is 0.
            return Enum.GetValues(typeof(TEnum)).Cast<TEnum>().FirstOrDefault(x => x.GetDescription().ToUpper() == text);
        }

        /// <summary>
        /// Пролет с условиями замера из первой строки пролета
        /// </summary>
        private static Span CreateSpan(SqlDataRecord item, Guid lineId, Guid updateToken, ESpanImport typeImport, string number1, string number2,
            TaskProgress tProgress, Span oldSpan)
        {
            var name = number1 + "-" + number2;
            // The wire and the terrain are required. If either is not found, the error is logged,
            // an exception is thrown and no span is built.
            var wire = Wires.FirstOrDefault(x => x.Name.GetClearText().ToUpper() == item["Wire"].GetClearText().ToUpper());
            if (wire == null)
            {
                Logger.AddLogImportAsync("Не удалось импортировать пролет " + name + ", не найден провод " + item["Wire"].GetClearText(), ETypeImport.Span, EResultImport.Error, updateToken);
                throw new InvalidImportException("Для пролета " + name + " не найден провод " + item["Wire"].GetClearText() + ";");
            }
            var terrain = TypeTerrains.FirstOrDefault(x => x.Name.GetClearText().ToUpper() == item["TypeTerrain"].GetClearText().ToUpper());
            if (terrain == null)
            {
                Logger.AddLogImportAsync("Не удалось импортировать пролет " + name + ", не найден тип местности " + item["TypeTerrain"].GetClearText(), ETypeImport.Span, EResultImport.Error, updateToken);
                throw new InvalidImportException("Для пролета " + name + " не найден тип местности " + item["TypeTerrain"].GetClearText() + ";");
            }
            // The Id, wind terrain and sort order come from the old span when there is one, so a
            // re-import keeps these. A new span gets the Pue7 plain terrain and the NumberPP
            // value.
            var span = new Span
            {
                Id = oldSpan?.Id ?? Guid.NewGuid(),
                NumberSupport1 = number1,
                NumberSupport2 = number2,
                Phase = item["Phase"].GetClearText(),
                LineId = lineId,
                WireId = wire.Id,
                CountWire = item["CountWire"].ToInt(1),
                LengthSpan = item["LengthSpan"].ToFloat(),
                Altitude1 = item["Altitude1"].ToFloat(),
                Altitude2 = item["Altitude2"].ToFloat(),
                HeightSupport1 = item["HeightSupport1"].ToFloat(),
                HeightSupport2 = item["HeightSupport2"].ToFloat(),
                OrientationSpan = item["OrientationSpan"].ToFloat(),
                GeographicLatitude = item["GeographicLatitude"].ToFloat(),
                IndexAreaIce = FromDescription<EIceRegion>(item["IceRegion"]),
                IndexAreaDownWind = FromDescription<EWindRegion>(item["WindRegion"]),
                TypeTerrainId = terrain.Id,
                TypeTerrainForWindId = oldSpan?.TypeTerrainForWindId ?? GuideHelper.TypeTerrainWind.Pue7.Plain,
                SortNumber = oldSpan?.SortNumber ?? item["NumberPP"].ToInt()
            };
            var date = item["DateMetering"].GetClearText().ToDateTimeFormat("dd.MM.yyyy", "dd.MM.yyyy H:mm", "yyyy-MM-dd") ?? DateTime.Today;
            var meter = new MeteringCondition
            {
                Id = oldSpan?.MeteringConditions.FirstOrDefault(x => x.DateMetering == date)?.Id ?? Guid.NewGuid(),
                SpanId = span.Id,
                DateMetering = date,
                Curent = item["Current"].ToFloat(),
                WireTemperature = item["WireTemperature"].ToFloat(),
                AirTemperature = item["AirTemperature"].ToFloat(),
                WindSpeed = item["WindSpeed"].ToFloat(),
                WindDirection = item["WindDirection"].ToFloat(),
                TypeAirPolutionId = TypeAirs.FirstOrDefault(x => x.Name.GetClearText().ToUpper() == item["TypeAir"].GetClearText().ToUpper())?.Id ?? GuideHelper.TypeAir.Sunny,
                Using = true
            };
            // The suffixes match the point columns added by GetExcelSpanFileData for each import
            // type.
            var points = typeImport == ESpanImport.TwoPoint ? new[] { "1", "2" } : new[] { "" };
            foreach (var point in points)
            {
                meter.PointBuildingSpans.Add(new PointBuildingSpan
                {
                    Id = Guid.NewGuid(),
                    MeteringConditionsId = meter.Id,
                    Distance = item["Distance" + point].ToFloat(span.LengthSpan / 2),
                    Height = item["Height" + point].ToFloat(),
                    Altitude = item["PointAltitude" + point].ToFloat()
                });
            }
            span.MeteringConditions.Add(meter);
            return span;
        }

        /// <summary>
        /// Точка рельефа из строки пролета; неизменная точка остается прежней записью
        /// </summary>
        private static void ImportReliefSpan(SqlDataRecord item, Span newSpan, Span oldSpan)
        {
            // A record with no relief distance adds no relief point.
            if (item["ReliefDistance"].IsEmpty()) return;
            var distance = item["ReliefDistance"].ToFloat();
            var height = item["ReliefHeight"].ToFloat();
            // The float values must match exactly to reuse the old relief object with its Id;
            // otherwise a new point is created.
            var relief = oldSpan?.Reliefs.FirstOrDefault(x => x.Distance == distance && x.Height == height)
                ?? new Relief { Id = Guid.NewGuid(), SpanId = newSpan.Id, Distance = distance, Height = height, Type = Calculate.Enums.ETypeRelief.Point };
            newSpan.Reliefs.Add(relief);
        }

        /// <summary>
        /// Препятствие из строки пролета; препятствие того же типа на том же расстоянии сохраняет свой идентификатор
        /// </summary>
        private static Barrier ImportBarrierSpan(SqlDataRecord item, string barrier, Guid updateToken, Span newSpan, Span oldSpan)
        {
            // barrier is compared as given with the cleaned, upper-cased type names, so the caller
            // must pass it already cleaned and upper-cased.
            var type = TypeBarriers.FirstOrDefault(x => x.Name.GetClearText().ToUpper() == barrier);
            if (type == null)
            {
                // An unknown barrier type is only logged as a warning and gives null; the span is
                // still imported.
                Logger.AddLogImportAsync("Для пролета " + newSpan.GetName() + " не найден тип препятствия " + barrier, ETypeImport.Span, EResultImport.Warning, updateToken);
                return null;
            }
            var distance = item["BarrierDistance"].ToFloat();
            return new Barrier
            {
                Id = oldSpan?.Barriers.FirstOrDefault(x => x.TypeBarrierId == type.Id && x.DistanceBarrier == distance)?.Id ?? Guid.NewGuid(),
                SpanId = newSpan.Id,
                TypeBarrierId = type.Id,
                DistanceBarrier = distance,
                HeightBarrier = item["BarrierHeight"].ToFloat(),
                Altitude = item["BarrierAltitude"].ToFloat(),
                TotalHeight = item["BarrierHeight"].ToFloat() + item["BarrierAltitude"].ToFloat()
            };
        }
    }
}
