/*
 * Integration tests of the Excel reports. Each test prepares a calculated line through
 * CalculationFixture and requests the matching calculation view. It then downloads the report as
 * bytes and opens it with EPPlus to compare cells with hand-computed values. Cells are parsed
 * accepting either decimal separator. The tests also cover fetching a report by the scId of a
 * calculation just run, the short, full and combined line-end equipment reports, and the user
 * guide download.
 */
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using OfficeOpenXml;
using Xunit;

namespace SYVIRO.Tests
{
    /// <summary>
    /// Отчёты Excel по рассчитанной линии (CalculationFixture): книга открывается EPPlus, в ячейках - рассчитанные величины
    /// </summary>
    [Collection("Database")]
    public class ReportsTests : IClassFixture<SiteFixture>, IClassFixture<CalculationFixture>
    {
        /// <summary>
        /// Expected tension from the measured 5 m sag: γ = 9.81·921/(1000·272) ≈ 0.0332, so σ0 =
        /// γ·300²/(8·5) ≈ 74.7.
        /// </summary>
        private static readonly double Sigm0 = 9.81 * 921 / (1000 * 272.0) * 300 * 300 / 40;
        private readonly SiteFixture _site;
        private readonly CalculationFixture _calc;

        public ReportsTests(SiteFixture site, CalculationFixture calc)
        {
            _site = site;
            _calc = calc;
        }

        /// <summary>
        /// Opens the downloaded workbook from memory and returns one sheet; the tests treat index 1
        /// as the first sheet and 2 as the second.
        /// </summary>
        private static ExcelWorksheet Sheet(byte[] workbook, int index = 1) => new ExcelPackage(new MemoryStream(workbook)).Workbook.Worksheets[index];

        /// <summary>
        /// Replaces a comma with a point before parsing with the invariant culture, so "74,7" and
        /// "74.7" both give 74.7.
        /// </summary>
        private static double Number(object cell) => double.Parse(cell.ToString().Replace(',', '.'), CultureInfo.InvariantCulture);

        [Fact]
        public async Task SpanAndLineReports_HoldTheCalculatedTension()
        {
            // Prepare returns a logged-in client for the line, span and wire the fixture holds.
            var client = await _calc.Prepare(_site);
            // The span report is requested after the calculation view with the same span and
            // altitude flag.
            await client.GetStringAsync($"/Calculation/GetViewCalculateSpan?spanId={_calc.Span}&isUsedAltitude=true&tempWire=0");
            var span = Sheet(await client.GetByteArrayAsync($"/Excel/GetSpanReport?spanId={_calc.Span}&isUsedAltitude=true"));
            // Column B holds the tension in row 16 and the sag in row 18, each compared to one
            // decimal place.
            Assert.Equal(Sigm0, Number(span.Cells[16, 2].Value), 1);
            Assert.Equal(5, Number(span.Cells[18, 2].Value), 1);

            await client.GetStringAsync($"/Calculation/GetViewCalculateLine?lineId={_calc.Data.Line}&isUsedAltitude=true");
            var line = Sheet(await client.GetByteArrayAsync($"/Excel/GetLineReport?lineId={_calc.Data.Line}&isUsedAltitude=true"));
            // The line report names a span by its support numbers with spaces around the dash,
            // while the currents report below writes "1-2".
            Assert.Equal("1 - 2", line.Cells[4, 1].Value);
            Assert.Equal(Sigm0, Number(line.Cells[4, 11].Value), 1);
        }

        [Fact]
        public async Task CurrentsAndDtnReports_HoldTheCalculatedCurrents()
        {
            var client = await _calc.Prepare(_site);
            await client.GetStringAsync($"/Calculation/GetViewCalculateLineEx?lineId={_calc.Data.Line}");
            var currents = Sheet(await client.GetByteArrayAsync($"/Excel/GetLineReportEx?lineId={_calc.Data.Line}"));
            Assert.Equal("1-2", currents.Cells[4, 2].Value);
            // Only checks that the current written is above 100.
            Assert.True(Number(currents.Cells[4, 6].Value) > 100);

            await client.GetStringAsync($"/Calculation/GetViewCalculateWireDtn?wireId={_calc.Data.Wire}");
            var dtn = Sheet(await client.GetByteArrayAsync($"/Excel/GetWireDtnReport?wireId={_calc.Data.Wire}"));
            // The wire name may sit in any cell of A1:C5, so the range text and every cell's text
            // are joined and searched together.
            Assert.Contains("АС-240/32 C-501", dtn.Cells["A1:C5"].Text + string.Join("|", System.Linq.Enumerable.Select(dtn.Cells["A1:C5"], c => c.Text)));
        }

        [Fact]
        public async Task CurrentAndLineEndEquipmentReports_OfTheCalculationJustRun()
        {
            var client = await _calc.Prepare(_site);
            var line = await client.GetStringAsync($"/Calculation/GetViewCalculateLine?lineId={_calc.Data.Line}&isUsedAltitude=true");
            // Takes the scId GUID from a link in the line view's HTML; it identifies the
            // calculation just run.
            var scId = Regex.Match(line, "scId=([0-9a-f-]{36})").Groups[1].Value;
            // With isLine=true the spanId parameter carries the line id, and the sheet is expected
            // to be named after the span "1 - 2".
            var currents = Sheet(await client.GetByteArrayAsync($"/Excel/GetCurrentReport?spanId={_calc.Data.Line}&scId={scId}&isLine=true"));
            Assert.Equal("1 - 2", currents.Name);
            Assert.True(Number(currents.Cells[2, 6].Value) > 100);
            // A random scId matches no stored calculation, so the endpoint answers with text
            // asking to run the calculation again instead of a workbook.
            Assert.Contains("проведите расчёт заново", await client.GetStringAsync($"/Excel/GetCurrentReport?spanId={_calc.Data.Line}&scId={System.Guid.NewGuid()}&isLine=true"));

            var terminals = await client.GetStringAsync($"/Calculation/GetViewTerminalEquipment?lineId={_calc.Data.Line}&pue=true");
            // The terminalId is taken in the same way from a link in the equipment view built with
            // pue=true.
            var terminalId = Regex.Match(terminals, "terminalId=([0-9a-f-]{36})").Groups[1].Value;
            // по ПУЭ-7 провод АС-240/32 держит 605 А при +25 °C (столбец K краткого отчёта)
            Assert.Equal("605", Sheet(await client.GetByteArrayAsync($"/Excel/GetTerminalEquipmentReport?terminalId={terminalId}&type=short")).Cells["K4"].Text);
            // The full report's sheet title is expected to start with "Отчет по".
            Assert.StartsWith("Отчет по", Sheet(await client.GetByteArrayAsync($"/Excel/GetTerminalEquipmentReport?terminalId={terminalId}&type=full")).Name);
        }

        [Fact]
        public async Task LineEndEquipmentReport_OfBothKinds_KeepsTheShortSheet()
        {
            var client = await _calc.Prepare(_site);
            var terminals = await client.GetStringAsync($"/Calculation/GetViewTerminalEquipment?lineId={_calc.Data.Line}&pue=true");
            var terminalId = Regex.Match(terminals, "terminalId=([0-9a-f-]{36})").Groups[1].Value;

            // type=both is expected to put the short sheet first and the full report second in one
            // workbook.
            var both = await client.GetByteArrayAsync($"/Excel/GetTerminalEquipmentReport?terminalId={terminalId}&type=both");
            Assert.Equal("Краткий отчет", Sheet(both).Name);
            Assert.StartsWith("Отчет по", Sheet(both, 2).Name);
        }

        [Fact]
        public async Task UserGuide_IsAPdf()
        {
            var client = await _site.Admin();
            var pdf = await client.GetByteArrayAsync("/Excel/DownloadUserInstraction");
            // A PDF file begins with the ASCII bytes "%PDF", so the first four bytes identify the
            // format.
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));
        }
    }
}
