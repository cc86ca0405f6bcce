/*
 * Turns uploaded import files into rows for the import routines. ReadSheet takes the first .xlsx
 * in the upload and converts its first worksheet into string arrays; the first array is the
 * header. GetExcelData maps each later array onto a fixed column list by header name, so column
 * order in the sheet does not matter and missing columns become DBNull. Each import kind supplies
 * its own column list through a public wrapper. GetDelphiDBData converts the same records into
 * Span entities of a single Line. GetExcelAllowDistanceFileData treats the header as data.
 * GetFileLines returns the raw lines of a .txt file instead. Every reader returns null when no
 * suitable file or no data is found.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GlobalLibrary;
using Microsoft.AspNetCore.Http;
using Microsoft.SqlServer.Server;
using OfficeOpenXml;
using SYVIRO.Models;
using SYVIRO.Models.BussinessModels.Import;
using SYVIRO.Models.Enums;

namespace SYVIRO.Data.Import.FileParser
{
    /// <summary>
    /// Чтение файлов импорта: первый лист книги Excel, в первой строке - имена колонок; текстовый файл проводов
    /// </summary>
    public static class FileParser
    {
        /// <summary>
        /// Each array's order becomes the ordinal order of the SqlDataRecord fields, and each name
        /// must equal a header cell exactly, because Array.IndexOf compares strings with
        /// case-sensitive equality.
        /// </summary>
        private static readonly string[] _wireColumns = { "Name", "Type", "SquareAl", "SquareAlRated", "SquareSteel", "SquareSteelRated", "Diametr", "Resistivity", "MassAl", "MassSteel", "BrakingForce", "Ddtn", "Adtn", "B" };
        private static readonly string[] _lineColumns = { "Number", "Name", "Id", "MES", "PMES", "VoltageClass" };
        private static readonly string[] _equipmentColumns = { "Name", "A", "U" };
        private static readonly string[] _lineEquipmentColumns = { "PMES", "LineName", "ULine", "StationName", "CodeWorkplace", "NameEquipment", "DcNameEquipment", "A", "U" };
        private static readonly string[] _spanColumns = { "NumberPP", "Span", "Phase", "Wire", "CountWire", "LengthSpan", "Altitude1", "Altitude2", "HeightSupport1", "HeightSupport2",
            "OrientationSpan", "GeographicLatitude", "IceRegion", "WindRegion", "TypeTerrain", "DateMetering", "Current", "WireTemperature", "AirTemperature", "WindSpeed",
            "WindDirection", "TypeAir", "ReliefDistance", "ReliefHeight", "TypeBarrier", "BarrierDistance", "BarrierHeight", "BarrierAltitude" };
        private static readonly string[] _delphiColumns = { "Span", "Phase", "WireBrand", "SquareAl", "SquareSteel", "CountWire", "LengthSpan", "Altitude1", "Altitude2", "HeightSupport1",
            "HeightSupport2", "OrientationSpan", "GeographicLatitude", "IceRegion", "WindRegion", "TypeTerrain", "DateMetering", "Current", "AirTemperature", "WindSpeed", "WindDirection", "Height" };
        // формат ячейки с годом (yyyy или ГГГГ) - дата
        private static readonly Regex _dateFormat = new Regex("yy|гг", RegexOptions.IgnoreCase);

        /// <summary>
        /// Строки текстового файла (.txt), null - если загружен не текстовый файл
        /// </summary>
        public static string[] GetFileLines(IFormFileCollection files)
        {
            // Only the first .txt file in the upload is read; the extension is lower-cased, so
            // ".TXT" also matches.
            var file = files.FirstOrDefault(x => Path.GetExtension(x.FileName).ToLower() == ".txt");
            if (file == null || file.Length == 0) return null;
            using (var reader = new StreamReader(file.OpenReadStream()))
            {
                // Splitting on '\n' and trimming '\r' handles both LF and CRLF files. A trailing
                // newline leaves one empty string as the last element.
                return reader.ReadToEnd().Split('\n').Select(x => x.TrimEnd('\r')).ToArray();
            }
        }

        public static IList<SqlDataRecord> GetExcelWireFileData(IFormFileCollection files) => GetExcelData(files, _wireColumns);

        public static IList<SqlDataRecord> GetExcelLineFileData(IFormFileCollection files) => GetExcelData(files, _lineColumns);

        public static IList<SqlDataRecord> GetExcelEquipmentFileData(IFormFileCollection files) => GetExcelData(files, _equipmentColumns);

        public static IList<SqlDataRecord> GetExcelEquipmentDtnFileData(IFormFileCollection files)
        {
            // The temperature headers are the underlying numeric values of ETemperatureTerminal
            // written as text, so a member with value N is read from a header "N". Distinct drops
            // members that share a value.
            var temperatures = Enum.GetValues(typeof(ETemperatureTerminal)).Cast<int>().Distinct().Select(x => x.ToString());
            // The final record is Name, Type, Time, then one field per temperature.
            // ImportEquipmentDtnFromExcel reads these fields back by the same strings.
            return GetExcelData(files, new[] { "Name", "Type", "Time" }.Concat(temperatures).ToArray());
        }

        public static IList<SqlDataRecord> GetExcelLineEquipmentFileData(IFormFileCollection files) => GetExcelData(files, _lineEquipmentColumns);

        public static IList<SqlDataRecord> GetExcelSpanFileData(IFormFileCollection files, ESpanImport typeImport)
        {
            // A TwoPoint import expects two measured points with headers suffixed "1" and "2";
            // otherwise a single unsuffixed point is expected. CreateSpan rebuilds the same names
            // as "Distance" + suffix.
            var points = typeImport == ESpanImport.TwoPoint
                ? new[] { "Distance1", "Height1", "PointAltitude1", "Distance2", "Height2", "PointAltitude2" }
                : new[] { "Distance", "Height", "PointAltitude" };
            return GetExcelData(files, _spanColumns.Concat(points).ToArray());
        }

        /// <summary>
        /// Пролеты из выгрузки базы ПК версии: одна строка - пролет с одним замером в середине пролета
        /// </summary>
        public static IList<Line> GetDelphiDBData(IFormFileCollection files)
        {
            var rows = GetExcelData(files, _delphiColumns);
            if (rows == null) return null;
            // All rows go into one new Line whose own fields are left unset; the result is always
            // a list of exactly that one line.
            var line = new Line();
            // The context is opened here only to read the terrain types once, before the loop.
            using (var db = new MVLContext())
            {
                var terrains = db.TypeTerrains.ToList();
                foreach (var row in rows)
                {
                    // For example, "12-13" gives supports "12" and "13". A value with no dash
                    // gives an empty second number, and "1-2-3" keeps only "1" and "2".
                    var numbers = row["Span"].GetClearText().Split('-');
                    var span = new Span
                    {
                        NumberSupport1 = numbers[0].Trim(),
                        NumberSupport2 = numbers.Length > 1 ? numbers[1].Trim() : "",
                        Phase = row["Phase"].GetClearText(),
                        Wire = new Wire { TypeWire = new TypeWire { Brand = row["WireBrand"].GetClearText() }, SquareAluminium = row["SquareAl"].ToFloat(), SquareSteel = row["SquareSteel"].ToFloat() },
                        CountWire = row["CountWire"].ToInt(1),
                        LengthSpan = row["LengthSpan"].ToFloat(),
                        Altitude1 = row["Altitude1"].ToFloat(),
                        Altitude2 = row["Altitude2"].ToFloat(),
                        HeightSupport1 = row["HeightSupport1"].ToFloat(),
                        HeightSupport2 = row["HeightSupport2"].ToFloat(),
                        OrientationSpan = row["OrientationSpan"].ToFloat(),
                        GeographicLatitude = row["GeographicLatitude"].ToFloat(),
                        IndexAreaIce = Import.FromDescription<EIceRegion>(row["IceRegion"]),
                        IndexAreaDownWind = Import.FromDescription<EWindRegion>(row["WindRegion"]),
                        TypeTerrainId = terrains.FirstOrDefault(x => x.Name.ToUpper() == row["TypeTerrain"].GetClearText().ToUpper())?.Id ?? Guid.Empty
                    };
                    var metering = new MeteringCondition
                    {
                        DateMetering = row["DateMetering"].GetClearText().ToDateTimeFormat("dd.MM.yyyy", "yyyy-MM-dd") ?? DateTime.Today,
                        Curent = row["Current"].ToFloat(),
                        AirTemperature = row["AirTemperature"].ToFloat(),
                        WindSpeed = row["WindSpeed"].ToFloat(),
                        WindDirection = row["WindDirection"].ToFloat(),
                        TypeAirPolutionId = MvlHelper.GuideHelper.TypeAir.Sunny,
                        Using = true
                    };
                    // The point in the middle of the span is optional; only its height is set,
                    // with no distance.
                    if (row["Height"].IsNotEmpty())
                    {
                        metering.PointBuildingSpans.Add(new PointBuildingSpan { Height = row["Height"].ToFloat() });
                    }
                    span.MeteringConditions.Add(metering);
                    line.Spans.Add(span);
                }
            }
            return new List<Line> { line };
        }

        /// <summary>
        /// Допустимые габариты: колонки Across, PointPue, TypeText, далее по колонке на класс напряжения (в заголовке - класс, в ячейке - габарит)
        /// </summary>
        public static IList<AllowDistanceRow> GetExcelAllowDistanceFileData(IFormFileCollection files)
        {
            var sheet = ReadSheet(files);
            if (sheet == null) return null;
            var result = new List<AllowDistanceRow>();
            // sheet[0] is the header. Because ReadSheet pads every row to the sheet's full width,
            // header index i is a valid column in each row.
            foreach (var row in sheet.Skip(1))
            {
                // Cell returns null for any of the three fixed columns missing from the header.
                var item = new AllowDistanceRow { Across = Cell(sheet[0], row, "Across"), PointPue = Cell(sheet[0], row, "PointPue"), TypeText = Cell(sheet[0], row, "TypeText") };
                for (var i = 0; i < sheet[0].Length; i++)
                {
                    // Every other non-empty header cell is taken as a voltage class, and its
                    // header text is stored unchanged as Voltage.
                    if (new[] { "Across", "PointPue", "TypeText" }.Contains(sheet[0][i]) || sheet[0][i].IsEmpty()) continue;
                    item.Voltages.Add(new VoltageAllowDistance { Voltage = sheet[0][i], Height = i < row.Length ? row[i] : null });
                }
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Returns the cell under the first header equal to name, or null when there is no such
        /// header or the row is shorter than that index.
        /// </summary>
        private static string Cell(string[] header, string[] row, string name)
        {
            var index = Array.IndexOf(header, name);
            return index >= 0 && index < row.Length ? row[index] : null;
        }

        /// <summary>
        /// Строки листа в записи с колонками columns, значения - по одноименным колонкам заголовка
        /// </summary>
        private static IList<SqlDataRecord> GetExcelData(IFormFileCollection files, string[] columns)
        {
            var sheet = ReadSheet(files);
            if (sheet == null) return null;
            // A max length of -1 makes each field NVARCHAR(MAX), so every value travels as text
            // and the importers parse numbers and dates themselves.
            var meta = columns.Select(x => new SqlMetaData(x, SqlDbType.NVarChar, -1)).ToArray();
            var result = new List<SqlDataRecord>();
            foreach (var row in sheet.Skip(1))
            {
                var record = new SqlDataRecord(meta);
                for (var i = 0; i < columns.Length; i++)
                {
                    var value = Cell(sheet[0], row, columns[i]);
                    // Empty cells become DBNull, so readers of the record see a database null
                    // rather than an empty string.
                    if (value.IsEmpty()) record.SetDBNull(i);
                    else record.SetString(i, value);
                }
                result.Add(record);
            }
            return result;
        }

        /// <summary>
        /// Первый лист первой книги .xlsx: строки с текстом ячеек, пустые строки пропускаются
        /// </summary>
        private static IList<string[]> ReadSheet(IFormFileCollection files)
        {
            // Only .xlsx is accepted, and only the first such file is read.
            var file = files.FirstOrDefault(x => Path.GetExtension(x.FileName).ToLower() == ".xlsx");
            if (file == null || file.Length == 0) return null;
            using (var package = new ExcelPackage(file.OpenReadStream()))
            {
                var sheet = package.Workbook.Worksheets.FirstOrDefault();
                // Dimension is null for a worksheet with no used cells, so an empty or missing
                // first sheet returns null.
                if (sheet?.Dimension == null) return null;
                var rows = new List<string[]>();
                // EPPlus indexes rows and cells from 1. Reading starts at row and column 1 even if
                // the used range starts later, so each array index equals the sheet column minus
                // one.
                for (var r = 1; r <= sheet.Dimension.End.Row; r++)
                {
                    var row = new string[sheet.Dimension.End.Column];
                    for (var c = 1; c <= row.Length; c++)
                    {
                        var value = sheet.Cells[r, c].Value;
                        // EPPlus отдаёт дату как DateTime только для встроенных форматов; дата в своём формате («ДД.ММ.ГГГГ») приходит числом
                        if (value is double number && _dateFormat.IsMatch(sheet.Cells[r, c].Style.Numberformat.Format)) value = DateTime.FromOADate(number);
                        // Dates are written as dd.MM.yyyy, the format that ToDateTimeFormat is
                        // later asked to parse. Numbers use the invariant culture, so decimals
                        // keep a point whatever the server locale is.
                        row[c - 1] = value is DateTime date ? date.ToString("dd.MM.yyyy") : Convert.ToString(value, CultureInfo.InvariantCulture)?.Trim();
                    }
                    // Rows whose cells are all empty are dropped, so a row's position in the
                    // result can differ from its sheet row number when blank rows exist.
                    if (row.Any(x => x.IsNotEmpty())) rows.Add(row);
                }
                // A sheet holding only a header row still returns one row, and GetExcelData then
                // yields an empty list rather than null.
                return rows.Count > 0 ? rows : null;
            }
        }
    }
}
