/*
 * Exercises the /Import actions end to end as the administrator. Each test builds an Excel
 * workbook or a text file in memory, uploads it, waits for the import to end, and then checks the
 * summary text and the rows written, through MVLContext. Workbook turns pipe-separated strings
 * into sheet rows. Upload posts the multipart form, then polls GetProgress with the returned task
 * id until the import fails or reports 100. Linked data such as terrain types, departments, ignore
 * settings, wires and lines is created first through other site actions, because the imports match
 * rows to it by name. Names carry suffixes such as IMP-1 so tests sharing one database don't
 * collide.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using OfficeOpenXml;
using SYVIRO.Models;
using SYVIRO.Models.Enums;
using Xunit;
using static SYVIRO.Tests.SiteFixture;

namespace SYVIRO.Tests
{
    [Collection("Database")]
    public class ImportTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture _site;

        public ImportTests(SiteFixture site)
        {
            _site = site;
        }

        /// <summary>Книга Excel: первая строка - заголовок, числа записываются числами</summary>
        private static byte[] Workbook(params string[] rows)
        {
            using var package = new ExcelPackage();
            var sheet = package.Workbook.Worksheets.Add("Импорт");
            // Sheet cells are 1-based, so string r becomes sheet row r + 1. For example, "a|2.5"
            // at r = 1 writes text a to row 2 column 1 and the number 2.5 to row 2 column 2.
            for (var r = 0; r < rows.Length; r++)
            {
                var cells = rows[r].Split('|');
                for (var c = 0; c < cells.Length; c++)
                {
                    // Empty pieces leave the cell unset, so it is blank rather than holding text.
                    // "|АС|149" leaves column 1 empty.
                    if (cells[c] == "") continue;
                    // Invariant parsing reads 24.2 as a number whatever the machine culture. Float
                    // allows a sign, a decimal point and an exponent, so 0.00403 and a header like
                    // -20 become doubles, while 1-2, АС 185/29 or 20 мин stay text.
                    sheet.Cells[r + 1, c + 1].Value = double.TryParse(cells[c], NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : cells[c];
                }
            }
            return package.GetAsByteArray();
        }

        /// <summary>Загрузка файла и ожидание окончания импорта через GetProgress; возвращает последний ответ</summary>
        private static async Task<string> Upload(HttpClient client, string action, string fileName, byte[] file, params (string Key, string Value)[] form)
        {
            var content = new MultipartFormDataContent();
            // Form fields come first and the file goes under the name file. A null file sends the
            // form alone, which is how the missing-file refusal is produced.
            foreach (var (key, value) in form) content.Add(new StringContent(value), key);
            if (file != null) content.Add(new ByteArrayContent(file), "file", fileName);
            var answer = await (await client.PostAsync("/Import/" + action, content)).Content.ReadAsStringAsync();
            var taskId = Id(answer);
            // When Id yields an empty string, the upload answer is returned without polling; the
            // refusal tests read their error text from this answer.
            if (taskId == "") return answer;
            // Polls every 250 ms up to 120 times, about thirty seconds.
            for (var i = 0; i < 120; i++)
            {
                answer = await client.GetStringAsync("/Import/GetProgress?taskId=" + taskId);
                // The wait also ends on a failure answer, so an error summary is returned instead
                // of the loop running out. The checks are on raw JSON text, so different spacing
                // around the colons would stop them matching.
                if (!answer.Contains("\"success\":true") || answer.Contains("\"progress\":100"))
                {
                    await Task.Delay(1000); // запись в базу и журнал импорта завершается после отчета о 100%
                    return answer;
                }
                await Task.Delay(250);
            }
            // After the last attempt the latest progress answer is returned, and a test expecting
            // the final summary then fails.
            return answer;
        }

        [Fact]
        public async Task Wires_FromWorkbookAndTextFile_BadRowReportedOthersImported()
        {
            var client = await _site.Admin();
            // Row 1 has no Name, so the name АС 150/24 is expected to come from the type and the
            // rated sections. Row 2 lacks Ddtn and Adtn. Row 3 has an unknown type and is the one
            // failure, reported as row 3 although it is the fourth sheet row.
            var result = await Upload(client, "UploadWireFile", "wires.xlsx", Workbook(
                "Name|Type|SquareAl|SquareAlRated|SquareSteel|SquareSteelRated|Diametr|Resistivity|MassAl|MassSteel|BrakingForce|Ddtn|Adtn|B",
                "|АС|149|150|24.2|24|1.71|0.198|412|190|52279|70|90|0.00403",
                "Импорт АС 185/29|АС|181|185|29|29|1.88|0.162|500|227|62055|||",
                "|НЕТТАКОГО|120|120|19|19|1.52|0.249|330|150|41521|70|90|0.00403"), ("type", "wire"));

            Assert.Contains("Добавлено записей в справочник: 2; Отредактировано: 0; Не удалось обработать: 1", result);
            Assert.Contains("Не удалось связать провод НЕТТАКОГО 120/19 с типом провода НЕТТАКОГО, строка 3", result);
            // A missing Ddtn gets the default 70, which the query below checks.
            Assert.Contains("не указана длительно допустимая температура, установлена температура по умолчанию 70", result);
            using (var db = new MVLContext())
            {
                Assert.Equal(1.71f, db.Wires.Single(x => x.Name == "АС 150/24").Diameter);
                Assert.Equal(70, db.Wires.Single(x => x.Name == "Импорт АС 185/29").PermissibleHeatingTemperature);
            }
            // History sorted by date descending with one row gives the import just run; its
            // updateToken then selects that import's log lines.
            var history = await Post(client, "/LogsImport/LoadHistoryRows", ("sidx", "date"), ("sord", "desc"), ("page", "1"), ("rows", "1"), ("searchText", ""), ("searchCol", ""));
            var token = Regex.Match(history, "\"updateToken\":\"([0-9a-f-]{36})\"").Groups[1].Value;
            var logs = await Post(client, "/LogsImport/LoadImportRows", ("updateToken", token), ("sidx", "type"), ("sord", "asc"), ("page", "1"), ("rows", "20"), ("searchText", ""), ("searchCol", ""));
            Assert.Contains("Провод успешно добавлен АС 150/24", logs);
            Assert.Contains("Ошибка при импорте НЕТТАКОГО 120/19, не удалось связать с типом провода НЕТТАКОГО", logs);

            // Tab-separated variant with a title line, a blank line, a header and one data row.
            // The name АС 70/11 comes from the first pair of sections, 70 and 11, not 68 and 11.3,
            // and the twelfth column АДТН gives EmergencyHeatingTemperature 95.
            var text = "Провода\r\n\r\nМарка\tSал\tSст\tSал\tSст\tD\tN\tR20\tMал\tMст\tP\tАДТН\r\nАС\t70\t11\t68\t11.3\t11.4\t0\t0.428\t188\t88\t24130\t95\r\n";
            Assert.Contains("Добавлено записей в справочник: 1", await Upload(client, "UploadWireFile", "wires.txt", Encoding.UTF8.GetBytes(text), ("type", "wire")));
            using (var db = new MVLContext())
            {
                Assert.Equal(95, db.Wires.Single(x => x.Name == "АС 70/11").EmergencyHeatingTemperature);
            }
        }

        [Fact]
        public async Task Wires_RepeatedRowWithoutDiameter_KeepsTheComputedDiameter()
        {
            var client = await _site.Admin();
            const string header = "Name|Type|SquareAl|SquareAlRated|SquareSteel|SquareSteelRated|Diametr|Resistivity";
            // The first import leaves Diametr empty, so the importer fills in a diameter.
            // Re-importing the same name with another resistivity edits the row, but the diameter
            // must stay at 0.74.
            await Upload(client, "UploadWireFile", "wire.xlsx", Workbook(header, "АС 35/6 IMP-D|АС|36.9|35|6.15|6||0.79"), ("type", "wire"));
            Assert.Contains("Отредактировано: 1", await Upload(client, "UploadWireFile", "wire.xlsx", Workbook(header, "АС 35/6 IMP-D|АС|36.9|35|6.15|6||0.77"), ("type", "wire")));
            using var db = new MVLContext();
            Assert.Equal(0.74f, db.Wires.Single(x => x.Name == "АС 35/6 IMP-D").Diameter);
        }

        [Fact]
        public async Task Wires_AfterAFailedUnpolledImport_NextImportStarts()
        {
            var client = await _site.Admin();
            // текстовый файл без строки заголовка - импорт завершается ошибкой, его прогресс никто не запрашивает
            await client.PostAsync("/Import/UploadWireFile", new MultipartFormDataContent { { new StringContent("wire"), "type" }, { new ByteArrayContent(Encoding.UTF8.GetBytes("Провода\r\n")), "file", "short.txt" } });
            // Up to 40 tries at 250 ms, about ten seconds, for AllowImport to report success after
            // the failed import. The loop stops early on success, and the test goes on either way.
            for (var i = 0; i < 40 && !(await client.GetStringAsync("/Import/AllowImport?typeImport=wire")).Contains("\"success\":true"); i++) await Task.Delay(250);
            Assert.Contains("Добавлено записей в справочник: 1", await Upload(client, "UploadWireFile", "wire.xlsx",
                Workbook("Name|Type|SquareAl|SquareAlRated|SquareSteel|SquareSteelRated|Diametr", "АС 46/8 IMP-F|АС|46|46|8|8|0.95"), ("type", "wire")));
        }

        [Fact]
        public async Task Wire_ReimportedWithAnotherPermissibleTemperature_IsUpdated()
        {
            var client = await _site.Admin();
            const string header = "Name|Type|SquareAl|SquareAlRated|SquareSteel|SquareSteelRated|Diametr|Resistivity|MassAl|MassSteel|BrakingForce|Ddtn|Adtn";
            await Upload(client, "UploadWireFile", "wires.xlsx", Workbook(header, "Импорт АС 95/16|АС|95.4|95|15.9|16|1.35|0.306|261|124|33369|70|90"), ("type", "wire"));

            // Same name with Ddtn 80 instead of 70 counts as an edit and replaces
            // PermissibleHeatingTemperature.
            Assert.Contains("Отредактировано: 1", await Upload(client, "UploadWireFile", "wires.xlsx",
                Workbook(header, "Импорт АС 95/16|АС|95.4|95|15.9|16|1.35|0.306|261|124|33369|80|90"), ("type", "wire")));
            using var db = new MVLContext();
            Assert.Equal(80, db.Wires.Single(x => x.Name == "Импорт АС 95/16").PermissibleHeatingTemperature);
        }

        [Fact]
        public async Task Uploads_WithoutFileOrTypeOrLine_AreRefused()
        {
            var client = await _site.Admin();
            // Each refusal comes back in the upload answer: no file, a workbook with only a header
            // row, no type field, a span file without lineId, and line equipment without
            // typeEquipmentImport.
            Assert.Contains("Файл не получен или он пуст", await Upload(client, "UploadWireFile", null, null, ("type", "wire")));
            Assert.Contains("Файл не получен или он пуст", await Upload(client, "UploadAllowDistanceFile", "empty.xlsx", Workbook("Across|PointPue|TypeText|110"), ("type", "allowDistance")));
            Assert.Contains("Не получен тип импорта", await Upload(client, "UploadWireFile", "w.xlsx", Workbook("Name", "x")));
            Assert.Contains("Не передана линия для импорта", await Upload(client, "UploadSpanFile", "s.xlsx", Workbook("Span", "1-2"), ("type", "span")));
            Assert.Contains("Не выбран тип КО", await Upload(client, "UploadLineEquipmentFile", "e.xlsx", Workbook("LineName", "x"), ("type", "lineEquipment")));
        }

        [Fact]
        public async Task AllowDistances_ForTwoVoltageClasses_TerrainAndBarrierRowsAdded()
        {
            var client = await _site.Admin();
            // The first data row's TypeText starts with this terrain name, and the heights from
            // that row end up linked to it. Its id filters the rows below.
            var terrain = Id(await Post(client, "/TypeTerrain/EditRow", ("SortNumber", "1"), ("Name", "Пахотные земли"), ("IsDel", "false")));
            // Columns after TypeText are voltage classes, one height each. Row 1 gives 7 for 150
            // and 12 for 750, which makes the two added records. Row 2 is the failure.
            var result = await Upload(client, "UploadAllowDistanceFile", "distances.xlsx", Workbook(
                "Across|PointPue|TypeText|150|750",
                "Пересечение|2.5.112|Пахотные земли. Нормальный режим|7|12",
                "Пересечение|2.5.114|Болото непроходимое|5|6"), ("type", "allowDistance"), ("isImportVoltage", "true"));

            Assert.Contains("Добавлено записей в справочник: 2; Отредактировано: 0; Не удалось обработать: 1", result);
            Assert.Contains("Ошибка при импорте габарита Болото непроходимое", result);
            using var db = new MVLContext();
            var rows = db.AllowableDistanceGrounds.Include(x => x.VoltageClass).Where(x => x.TypeTerrainId == Guid.Parse(terrain)).ToList();
            // Sorted class:height strings such as 150:7 and 750:12 compare independently of insert
            // order.
            Assert.Equal(new[] { "150:7", "750:12" }, rows.Select(x => x.VoltageClass.Name + ":" + x.Height).OrderBy(x => x).ToArray());
        }

        [Fact]
        public async Task AllowDistances_AllRowsImported_ReportTheResult()
        {
            var client = await _site.Admin();
            await Post(client, "/TypeTerrain/EditRow", ("SortNumber", "1"), ("Name", "Пашня IMP-ALL"), ("IsDel", "false"));
            var result = await Upload(client, "UploadAllowDistanceFile", "distances.xlsx", Workbook("Across|PointPue|TypeText|150|750", "Пересечение|2.5.112|Пашня IMP-ALL|7|12"),
                ("type", "allowDistance"), ("isImportVoltage", "true"));
            // The whole summary is matched, including the Импорт завершен prefix.
            Assert.Contains("Импорт завершен. Добавлено записей в справочник: 2; Отредактировано: 0; Не удалось обработать: 0", result);
        }

        [Fact]
        public async Task AllowDistances_WithoutVoltageColumns_ImportEnds()
        {
            var client = await _site.Admin();
            // With no voltage columns there is nothing to add, yet the import still ends normally
            // with zero counts.
            var result = await Upload(client, "UploadAllowDistanceFile", "distances.xlsx", Workbook("Across|PointPue|TypeText", "Пересечение|2.5.111|Пролет до 150 м"), ("type", "allowDistance"));
            Assert.Contains("Импорт завершен. Добавлено записей в справочник: 0; Отредактировано: 0; Не удалось обработать: 0", result);
        }

        [Fact]
        public async Task Lines_IntoDepartments_IgnoreSettingSkipsALine()
        {
            var client = await _site.Admin();
            // Adds the department named in the MES column under a parent given by a fixed id. The
            // Id result is not used.
            Id(await Post(client, "/Dc/EditDc", ("Name", "МЭС импорта"), ("ParentID", "5d311666-baee-4be4-b272-eed49e857548")));
            // Ignore setting of type 0 for exactly the second line's name. The listing below
            // confirms it is stored before the import reads it.
            await Post(client, "/ImportSetting/EditRow", ("Value", "ВЛ 35 кВ Игнор - Линия"), ("TypeIgnore", "0"));
            Assert.Contains("ВЛ 35 кВ Игнор - Линия", await Post(client, "/ImportSetting/LoadSettingRows", ("sidx", "value"), ("sord", "asc"), ("page", "1"), ("rows", "20"), ("searchText", ""), ("searchType", "0")));

            // Row 1 is added. Row 2 is skipped by the ignore setting and row 3 has no MES. Both
            // skips count as failures, which gives the totals 1 and 2.
            var result = await Upload(client, "UploadLineFile", "lines.xlsx", Workbook(
                "Number|Name|Id|MES|PMES|VoltageClass",
                "1|ВЛ 35 кВ Усть-Лесная - Полевая|IMP-1|МЭС импорта|Новое ПМЭС импорта|35",
                "2|ВЛ 35 кВ Игнор - Линия|IMP-2|МЭС импорта|Новое ПМЭС импорта|35",
                "3|ВЛ 35 кВ Без - Подразделения|IMP-3||Новое ПМЭС импорта|35"),
                ("type", "line"), ("isImportDc", "true"), ("isImportVoltage", "true"));

            Assert.Contains("Добавлено записей в справочник: 1; Отредактировано: 0; Не удалось обработать: 2", result);
            Assert.Contains("Линия не добавлена, она находится в игнорируемых ВЛ 35 кВ Игнор - Линия", result);
            Assert.Contains("Для линии ВЛ 35 кВ Без - Подразделения не указан МЭС", result);
            // повторный импорт с другим классом напряжения меняет линию, подключение остаётся
            Assert.Contains("Отредактировано: 1", await Upload(client, "UploadLineFile", "lines.xlsx", Workbook("Number|Name|Id|MES|PMES|VoltageClass",
                "1|ВЛ 35 кВ Усть-Лесная - Полевая|IMP-1|МЭС импорта|Новое ПМЭС импорта|110"), ("type", "line"), ("isImportDc", "true"), ("isImportVoltage", "true")));
            using var db = new MVLContext();
            var line = db.Lines.Include(x => x.Dcs).Include(x => x.VoltageClass).Single(x => x.UniqueLineID == "IMP-1");
            // The name yields the parts Усть-Лесная and Полевая. The class is 110 from the second
            // import, and the connection type StraightStraight is expected.
            Assert.Equal(("Усть-Лесная", "Полевая", 110f, ETypeLineEqConnection.StraightStraight), (line.NameFrom, line.NameTo, line.VoltageClass.Name, line.TypeEquipmentConnection));
            // The line keeps exactly one department link after the re-import, and it points to the
            // new PMES department.
            Assert.Equal("Новое ПМЭС импорта", db.Dcs.Single(x => x.Id == line.Dcs.Single().DcID).Name);
        }

        [Fact]
        public async Task Lines_SameLineTwiceInAFile_AddedOnce()
        {
            var client = await _site.Admin();
            // Two rows carry the same Id IMP-TWICE in one file.
            await Upload(client, "UploadLineFile", "lines.xlsx", Workbook("Number|Name|Id|MES|PMES|VoltageClass",
                "1|ВЛ 35 кВ Дважды - Одна|IMP-TWICE|Исполнительный аппарат|ПМЭС повтора|35", "2|ВЛ 35 кВ Дважды - Одна|IMP-TWICE|Исполнительный аппарат|ПМЭС повтора|35"),
                ("type", "line"), ("isImportDc", "true"), ("isImportVoltage", "true"));
            using var db = new MVLContext();
            Assert.Equal(1, db.Lines.Count(x => x.UniqueLineID == "IMP-TWICE"));
        }

        [Fact]
        public async Task Lines_RowWithoutVoltageClass_CountedAsErrorOthersSaved()
        {
            var client = await _site.Admin();
            // The text нет matches no voltage class. The message shows it upper-cased as НЕТ, and
            // the other row is still saved.
            var result = await Upload(client, "UploadLineFile", "lines.xlsx", Workbook("Number|Name|Id|MES|PMES|VoltageClass",
                "1|ВЛ 35 кВ Без - Напряжения|IMP-NOV|Исполнительный аппарат|ПМЭС напряжения|нет", "2|ВЛ 35 кВ С - Напряжением|IMP-V35|Исполнительный аппарат|ПМЭС напряжения|35"),
                ("type", "line"), ("isImportDc", "true"), ("isImportVoltage", "true"));
            Assert.Contains("Добавлено записей в справочник: 1; Отредактировано: 0; Не удалось обработать: 1", result);
            Assert.Contains("Не удалось связать линию ВЛ 35 кВ Без - Напряжения с классом напряжения НЕТ", result);
        }

        [Fact]
        public async Task Spans_OneThenTwoPointImport_AddsSpansAndTracksTheChange()
        {
            var client = await _site.Admin();
            // Creates a line with the given suffix. Its Line value is a line id, posted with _dc
            // appended as lineId.
            var data = await SiteData.Line(client, "IMP-SPAN");
            // Barrier type named by the extra rows of span 1-2.
            await Post(client, "/TypeBarrier/EditRow", ("SortNumber", "1"), ("Name", "Автодорога"), ("IsDel", "false"));
            // The header ends with a separator, so the point columns are appended directly:
            // Distance and Height for one point, or two pairs for two points.
            const string header = "Span|Phase|Wire|CountWire|LengthSpan|HeightSupport1|HeightSupport2|IceRegion|WindRegion|TypeTerrain|DateMetering|Current|AirTemperature|ReliefDistance|ReliefHeight|TypeBarrier|BarrierDistance|BarrierHeight|";
            // Shared cells from Phase through AirTemperature. Placeholder 0 is LengthSpan and
            // placeholder 1 is DateMetering, and the trailing separator leads into ReliefDistance.
            const string common = "A|АС-240/32 IMP-SPAN|1|{0}|30|30|II|II|Местность IMP-SPAN|{1}|200|20|";
            // The second row of span 1-2 carries only Phase plus relief 120/2 and barrier
            // Автодорога at 140/5, which adds to the span above it. Span 4 has no second support
            // number and fails, so 1-2 and 2-3 are the two added.
            var one = await Upload(client, "UploadSpanFile", "one.xlsx", Workbook(header + "Distance|Height",
                "1-2|" + string.Format(common, 300, "01.06.2026") + "50|1||||150|15",
                "1-2|A||||||||||||120|2|Автодорога|140|5||",
                "2-3|" + string.Format(common, 300, "01.06.2026") + "|||||150|15",
                "4|" + string.Format(common, 300, "01.06.2026") + "|||||150|15"),
                ("type", "span"), ("lineId", data.Line + "_dc"), ("typeSpanImport", "1"));
            Assert.Contains("Добавлено записей в справочник: 2; Отредактировано: 0; Не удалось обработать: 1", one);
            Assert.Contains("Не удалось определить номера опор пролета 4", one);

            // Span 1-2 repeats with two points. Span 2-3 gets length 310 and a blank date cell,
            // filled in below.
            var twoFile = Workbook(header + "Distance1|Height1|Distance2|Height2",
                "1-2|" + string.Format(common, 300, "01.06.2026") + "50|1||||100|16|200|16",
                "1-2|A||||||||||||120|2|Автодорога|140|5||||",
                "2-3|" + string.Format(common, 310, "") + "|||||100|16|200|16.5");
            using (var package = new ExcelPackage(new MemoryStream(twoFile)))
            {
                // дата замера 2-3 - число в своём формате ячейки, как её вводят в русском Excel
                var date = package.Workbook.Worksheets.First().Cells[4, 11];
                date.Value = new DateTime(2026, 6, 2).ToOADate();
                date.Style.Numberformat.Format = "ДД.ММ.ГГГГ";
                twoFile = package.GetAsByteArray();
            }
            var two = await Upload(client, "UploadSpanFile", "two.xlsx", twoFile, ("type", "span"), ("lineId", data.Line + "_dc"), ("typeSpanImport", "2"));
            // One span is edited and one is reported unchanged; the checks below show that 2-3 is
            // the edited one.
            Assert.Contains("Отредактировано: 1; Не удалось обработать: 0; Не изменились: 1", two);

            using var db = new MVLContext();
            // Ordering by NumberSupport1 puts 1-2 at index 0 and 2-3 at index 1.
            var spans = db.Spans.Include(x => x.Reliefs).Include(x => x.Barriers).Include(x => x.MeteringConditions).ThenInclude(x => x.PointBuildingSpans)
                .Where(x => x.LineId == Guid.Parse(data.Line)).OrderBy(x => x.NumberSupport1).ToList();
            // Span 1-2 keeps two relief points, 50/1 and 120/2 from its two rows, and one barrier.
            Assert.Equal((2, 1), (spans[0].Reliefs.Count, spans[0].Barriers.Count));
            Assert.Equal(310f, spans[1].LengthSpan);
            // Span 2-3 has two metering conditions. The one from the second import is in use and
            // carries the date set in the cell and heights 16 and 16.5; the earlier one is kept.
            var used = spans[1].MeteringConditions.Single(x => x.Using);
            Assert.Equal(new DateTime(2026, 6, 2), used.DateMetering);
            Assert.Equal(new[] { 16f, 16.5f }, used.PointBuildingSpans.OrderBy(x => x.Distance).Select(x => x.Height).ToArray());
            Assert.Equal(2, spans[1].MeteringConditions.Count);
        }

        [Fact]
        public async Task Equipment_ReferenceAndCurrents_ThenLineEndEquipment()
        {
            var client = await _site.Admin();
            // Terminal equipment type id sent as typeEquipmentImport to both the reference import
            // and the line equipment import.
            const string disconnector = "dd7eef9b-9136-4ad1-8289-38bb0e067f23";
            // The nameless second row is the failure.
            var equipment = await Upload(client, "UploadEquipmentFile", "eq.xlsx", Workbook("Name|A|U", "РЛНД-IMP|1000|220", "|630|220"),
                ("type", "equipment"), ("equipmentImportMode", "0"), ("typeEquipmentImport", disconnector), ("isImportVoltage", "true"));
            Assert.Contains("Добавлено записей в справочник: 1; Отредактировано: 0; Не удалось обработать: 1", equipment);

            // Temperature headers -20, 0, 25 and 40 become numbers through Workbook. The 25 column
            // of the ДДТН row gives 1000, the text 20 мин maps to Time20min, and the unknown
            // equipment row fails.
            var currents = await Upload(client, "UploadEquipmentFile", "dtn.xlsx", Workbook(
                "Name|Type|Time|-20|0|25|40", "РЛНД-IMP|ДДТН||1200|1100|1000|940", "РЛНД-IMP|АДТН|20 мин|1400|||", "Нет такого|ДДТН||100|||"),
                ("type", "equipmentDtn"), ("equipmentImportMode", "1"));
            Assert.Contains("Не удалось обработать: 1", currents);
            using (var db = new MVLContext())
            {
                var loads = db.TerminalEquipments.Include(x => x.CurrentLoads).Single(x => x.Name == "РЛНД-IMP").CurrentLoads;
                Assert.Equal(1000f, loads.Single(x => x.Type == ETypeTerminalCurrent.Ddtn && x.Temperature == ETemperatureTerminal.Temp25).Current);
                Assert.Equal(ETimeTerminal.Time20min, loads.Single(x => x.Type == ETypeTerminalCurrent.Adtn).Time);
            }

            // Line EQ-1 is imported so the line equipment rows can name it.
            await Upload(client, "UploadLineFile", "lines.xlsx", Workbook("Number|Name|Id|MES|PMES|VoltageClass", "1|ВЛ 220 кВ Восток - Запад|EQ-1|Исполнительный аппарат|ПМЭС оборудования|220"),
                ("type", "line"), ("isImportDc", "true"), ("isImportVoltage", "true"));
            // Station Восток lists one РЛНД-IMP and Запад lists 2х РЛНД-IMP. The saved ends are
            // expected as Begin with count 1 and End with count 2, so the 2х prefix becomes the
            // count. Only PS-IMP codes are queried, and the totals show the IMP-3 row is the one
            // not added.
            var lineEquipment = await Upload(client, "UploadLineEquipmentFile", "le.xlsx", Workbook(
                "PMES|LineName|ULine|StationName|CodeWorkplace|NameEquipment|DcNameEquipment|A|U",
                "ПМЭС оборудования|ВЛ 220 кВ Восток - Запад|220|Восток|PS-IMP-1|РЛНД-IMP|Р-220 Запад|1000|220",
                "ПМЭС оборудования|ВЛ 220 кВ Восток - Запад|220|Запад|PS-IMP-2|2х РЛНД-IMP|Р-220 Восток|1000|220",
                "ПМЭС оборудования|ВЛ 220 кВ Восток - Запад|220|Запад|IMP-3|РЛНД-IMP|Р-220|1000|220"),
                ("type", "lineEquipment"), ("typeEquipmentImport", disconnector), ("isImportTerminal", "false"));
            Assert.Contains("Добавлено записей в справочник: 2; Отредактировано: 0; Не удалось обработать: 1", lineEquipment);
            using (var db = new MVLContext())
            {
                var ends = db.ElementTerminalEquipment.Where(x => x.CodeWorkplace.StartsWith("PS-IMP")).OrderBy(x => x.CodeWorkplace).ToList();
                Assert.Equal(new[] { (EPositionTerminal.Begin, 1), (EPositionTerminal.End, 2) }, ends.Select(x => (x.Position, x.Count)).ToArray());
            }
        }

        [Fact]
        public async Task DelphiDatabaseExport_SpansAddedUnknownWireReported()
        {
            var client = await _site.Admin();
            var data = await SiteData.Line(client, "IMP-DB");
            // Adds wire АС 95/16 so the first export row can find it by type and sections; АС
            // 999/1 exists nowhere.
            await Upload(client, "UploadWireFile", "wire.xlsx", Workbook("Name|Type|SquareAl|SquareAlRated|SquareSteel|SquareSteelRated|Diametr", "|АС|95.4|95|15.9|16|1.35"), ("type", "wire"));
            const string header = "Span|Phase|WireBrand|SquareAl|SquareSteel|LengthSpan|HeightSupport1|HeightSupport2|IceRegion|WindRegion|TypeTerrain|DateMetering|Current|AirTemperature|Height";
            var result = await Upload(client, "UploadDelphiDbFile", "db.xlsx", Workbook(header,
                "10-11|B|АС|95|16|250|28|28|II|I|Местность IMP-DB|05.06.2026|150|18|14",
                "11-12|B|АС|999|1|260|28|28|II|I|Местность IMP-DB|05.06.2026|150|18|13.5"),
                ("type", "delphiDb"), ("lineId", data.Line + "_dc"));

            Assert.Contains("Добавлено записей в справочник: 1; Отредактировано: 0; Не удалось обработать: 1", result);
            Assert.Contains("не найден провод АС 999/1", result);
            using var db = new MVLContext();
            var span = db.Spans.Include(x => x.MeteringConditions).ThenInclude(x => x.PointBuildingSpans).Single(x => x.LineId == Guid.Parse(data.Line));
            // The span's single point is expected at distance 125, half of LengthSpan 250, with
            // the Height column value 14.
            Assert.Equal(("10", "11", 125f, 14f), (span.NumberSupport1, span.NumberSupport2, span.MeteringConditions.Single().PointBuildingSpans.Single().Distance, span.MeteringConditions.Single().PointBuildingSpans.Single().Height));

            // The same span 10-11 with length 260 and height 15 edits the stored span rather than
            // adding one.
            var again = await Upload(client, "UploadDelphiDbFile", "db.xlsx", Workbook(header, "10-11|B|АС|95|16|260|28|28|II|I|Местность IMP-DB|05.06.2026|150|18|15"),
                ("type", "delphiDb"), ("lineId", data.Line + "_dc"));
            Assert.Contains("Отредактировано: 1; Не удалось обработать: 0", again);
            // Clears the entities tracked by the first query; without this, the second query would
            // return the same tracked objects holding the old values.
            db.ChangeTracker.Clear();
            span = db.Spans.Include(x => x.MeteringConditions).ThenInclude(x => x.PointBuildingSpans).Single(x => x.LineId == Guid.Parse(data.Line));
            Assert.Equal((260f, 15f), (span.LengthSpan, span.MeteringConditions.Single().PointBuildingSpans.Single().Height));
        }

        [Fact]
        public async Task DelphiDatabaseExport_RepeatedWithAnotherWire_SpanGetsTheWire()
        {
            var client = await _site.Admin();
            var data = await SiteData.Line(client, "IMP-DBW");
            var wires = new string[2];
            for (var i = 0; i < 2; i++)
            {
                // Creates АС 43/7 for i = 0 and АС 44/8 for i = 1 through the wire form, with
                // decimal values written with a comma.
                wires[i] = Id(await Post(client, "/Wire/EditRow", ("Name", $"АС {43 + i}/{7 + i}"), ("TypeWireId", "0f7d2598-88c5-4a6e-bb43-7b30a2cd91e5"), ("SquareAluminiumRated", $"{43 + i}"),
                    ("SquareSteelRated", $"{7 + i}"), ("SquareAluminium", $"{43 + i}"), ("SquareSteel", $"{7 + i}"), ("Diameter", "0,9"), ("Resistivity20", "0,6"), ("SpecificMassAluminium", "120"),
                    ("SpecificMassSteel", "60"), ("BrakingForce", "15000"), ("EmergencyHeatingTemperature", "90"), ("PermissibleHeatingTemperature", "70"), ("NumberOfCoils", "2")));
            }
            const string header = "Span|Phase|WireBrand|SquareAl|SquareSteel|LengthSpan|HeightSupport1|HeightSupport2|IceRegion|WindRegion|TypeTerrain|DateMetering|Current|AirTemperature|Height";
            await Upload(client, "UploadDelphiDbFile", "db.xlsx", Workbook(header, "1-2|A|АС|43|7|250|28|28|II|I|Местность IMP-DBW|05.06.2026|150|18|14"), ("type", "delphiDb"), ("lineId", data.Line + "_dc"));
            // Exporting the same span with sections 44 and 8 must switch its WireId to the second
            // wire.
            Assert.Contains("Отредактировано: 1", await Upload(client, "UploadDelphiDbFile", "db.xlsx", Workbook(header, "1-2|A|АС|44|8|250|28|28|II|I|Местность IMP-DBW|05.06.2026|150|18|14"),
                ("type", "delphiDb"), ("lineId", data.Line + "_dc")));
            using var db = new MVLContext();
            Assert.Equal(Guid.Parse(wires[1]), db.Spans.Single(x => x.LineId == Guid.Parse(data.Line)).WireId);
        }
    }
}
