/*
 * Integration tests for the calculation pages on one shared line, C-501, made of two 300 m spans
 * over supports 1-2 and 2-3, each with a metering of 15. CalculationFixture builds that data once
 * through an admin client, and every test calls Prepare before its requests. Numbers are read back
 * from returned HTML or JSON with regular expressions and compared against a sag value computed by
 * hand, so the assertions follow the markup and field names the site returns.
 */
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;
using static SYVIRO.Tests.SiteFixture;

namespace SYVIRO.Tests
{
    /// <summary>
    /// Расчёты со страниц пролётов и линий на линии из двух пролётов АС-240/32 по 300 м с замером по одной точке:
    /// провод в середине пролёта на 15 м при подвесе на 20 м, т.е. стрела 5 м
    /// </summary>
    public class CalculationFixture
    {
        /// <summary>
        /// Line, wire, terrain and voltage ids from SiteData.Line. Tests reuse Line and Wire, and
        /// the Terrain of another line in the empty-line test.
        /// </summary>
        public (string Line, string Wire, string Terrain, string Voltage) Data { get; private set; }
        public string Span { get; private set; }
        public string Metering { get; private set; }

        /// <summary>
        /// Returns a fresh admin client each call, but seeds data only while Span is still null.
        /// Since xUnit keeps one fixture instance for the class, only the first test to run creates
        /// the line, both spans and both meterings.
        /// </summary>
        public async Task<HttpClient> Prepare(SiteFixture site)
        {
            var client = await site.Admin();
            if (Span == null)
            {
                // Data must be set before SpanId runs, because SpanId filters rows by Data.Line.
                Data = await SiteData.Line(client, "C-501");
                Span = await SiteData.Span(client, Data, 1, "1", "2");
                await SiteData.Span(client, Data, 2, "2", "3");
                Metering = await SiteData.Metering(client, Span, "15");
                // The second span's id is not kept by SiteData.Span here, so it is looked up from
                // the span grid.
                await SiteData.Metering(client, await SpanId(client, 2), "15");
            }
            return client;
        }

        /// <summary>
        /// Sorts rows by number and takes the number-th 36-character id in the response, so
        /// SpanId(client, 2) yields the second match.
        /// </summary>
        private async Task<string> SpanId(HttpClient client, int number)
        {
            var rows = await client.GetStringAsync($"/Span/LoadRows?sidx=number&sord=asc&lineId={Data.Line}");
            return Regex.Matches(rows, "\"id\":\"([0-9a-f-]{36})\"")[number - 1].Groups[1].Value;
        }
    }

    /// <summary>
    /// Tests in one xUnit collection run one after another, so these tests never run in parallel
    /// with others that share the database.
    /// </summary>
    [Collection("Database")]
    public class CalculationTests : IClassFixture<SiteFixture>, IClassFixture<CalculationFixture>
    {
        // γ = 9,81·921/(1000·272), σ0 = γ·300²/(8·5)
        private static readonly double Sigm0 = 9.81 * 921 / (1000 * 272.0) * 300 * 300 / 40;
        /// <summary>
        /// Shared per class by xUnit as well as the calculation fixture.
        /// </summary>
        private readonly SiteFixture _site;
        private readonly CalculationFixture _calc;

        public CalculationTests(SiteFixture site, CalculationFixture calc)
        {
            _site = site;
            _calc = calc;
        }

        private static double Number(string html, string cssClass) =>
            double.Parse(Regex.Match(html, $"class=\\\\u0022{cssClass}\\\\u0022\\\\u003E([-0-9,]+)").Groups[1].Value, new CultureInfo("ru-RU"));

        [Fact]
        public async Task SpanCalculation_ShowsTensionSagAndClearance()
        {
            var client = await _calc.Prepare(_site);
            var html = await client.GetStringAsync($"/Calculation/GetViewCalculateSpan?spanId={_calc.Span}&isUsedAltitude=true&tempWire=0");

            // Sigm0 works out to about 74.7. The third argument compares both values rounded to
            // one decimal place.
            Assert.Equal(Sigm0, Number(html, "sigm0"), 1);
            // Sag 5 and height 15 are the 20 m suspension minus the metered 15 m, and the metered
            // 15 m itself.
            Assert.Equal(5, Number(html, "sag"), 1);
            Assert.Equal(15, Number(html, "hground"), 1);
            Assert.True(Number(html, "imdd") > 0);
        }

        [Fact]
        public async Task LineCalculations_ShowEverySpan()
        {
            var client = await _calc.Prepare(_site);

            var line = await client.GetStringAsync($"/Calculation/GetViewCalculateLine?lineId={_calc.Data.Line}&isUsedAltitude=true");
            Assert.Contains("1 - 2", line);
            Assert.Contains("2 - 3", line);
            var currents = await client.GetStringAsync($"/Calculation/GetViewCalculateLineEx?lineId={_calc.Data.Line}");
            // Checks order as well as presence: the span 1-2 text must come before the word for
            // the long-term current, which must come before 2-3.
            Assert.Matches("1-2.*длительный.*2-3", currents);
        }

        [Fact]
        public async Task SpanOverload_GivesACurrent()
        {
            var client = await _calc.Prepare(_site);
            var result = await client.GetStringAsync($"/Calculation/GetOverloadCalcSpan?spanId={_calc.Span}&time=20&temperature=90&conditionId=00000000-0000-0000-0000-000000000000");

            Assert.True(double.Parse(Regex.Match(result, "\"overloadCurrent\":([0-9.]+)").Groups[1].Value, CultureInfo.InvariantCulture) > 100);
            // The same span asked with temperature 10 instead of 90 must answer with this text
            // rather than a current.
            Assert.Contains("меньше температуры воздуха", await client.GetStringAsync($"/Calculation/GetOverloadCalcSpan?spanId={_calc.Span}&time=20&temperature=10&conditionId=00000000-0000-0000-0000-000000000000"));
        }

        [Fact]
        public async Task SpanOverload_WithoutAChosenCondition_UsesTheSpanMetering()
        {
            var client = await _calc.Prepare(_site);
            var result = await client.GetStringAsync($"/Calculation/GetOverloadCalcSpan?spanId={_calc.Span}&time=20&temperature=90");

            Assert.True(double.Parse(Regex.Match(result, "\"overloadCurrent\":([0-9.]+)").Groups[1].Value, CultureInfo.InvariantCulture) > 100);
        }

        [Fact]
        public async Task LineCalculation_OfAUserRemovedMeanwhile_ExplainsWhy()
        {
            var client = await _calc.Prepare(_site);
            // The client is signed in before its user is removed, so the next request runs with a
            // session whose user no longer exists.
            var user = await _site.User("calc-removed");
            using (var db = new SYVIRO.Models.MVLContext())
            {
                // The user's id is read straight from the database, and the removal is posted as
                // admin.
                await Post(client, "/SettingUser/RemoveRow", ("id", db.Users.First(x => x.UserName == "calc-removed").Id.ToString()));
            }

            Assert.Contains("Не удалось получить данные о линии", await user.GetStringAsync($"/Calculation/GetViewCalculateLine?lineId={_calc.Data.Line}&isUsedAltitude=true"));
        }

        [Fact]
        public async Task WirePoints_LieOnTheMeasuredCurve()
        {
            var client = await _calc.Prepare(_site);
            var result = await client.GetStringAsync($"/Calculation/GetPointsWire?spanId={_calc.Span}&isUseAltitude=true&typeGr=source&isRecalcParam=false");

            Assert.Matches("\"points\":\\[\\{[^}]*\"x\":", result);
            // The distance to ground at the metered point must come back as the metered 15 m.
            Assert.Equal(15, double.Parse(Regex.Match(result, "\"lengthToEarth\":([0-9.]+)").Groups[1].Value, CultureInfo.InvariantCulture), 1);
        }

        [Fact]
        public async Task MeteringParameters_AreWrittenBackToTheMetering()
        {
            var client = await _calc.Prepare(_site);
            var result = await client.GetStringAsync($"/Calculation/GetMetetringParam?meteringId={_calc.Metering}&withTempWire=true");

            Assert.Equal(Sigm0, double.Parse(Regex.Match(result, "\"tensWire\":([0-9.]+)").Groups[1].Value, CultureInfo.InvariantCulture), 1);
            // The parameters request also writes to the span's metering condition points. The
            // pattern accepts 74 or 75 because Sigm0 is about 74.7.
            Assert.Matches("\"beginVoltage\":7[45]", await client.GetStringAsync($"/MeteringConditionPoint/LoadRows?sidx=tAir&sord=asc&spanId={_calc.Span}&param=0"));
        }

        [Fact]
        public async Task Dtn_OfTheLineAndOfTheWire()
        {
            var client = await _calc.Prepare(_site);

            Assert.Contains("Длительно допустимый ток", await client.GetStringAsync($"/Calculation/GetViewCalcLineDtn?lineId={_calc.Data.Line}"));
            Assert.Contains("АС-240/32 C-501", await client.GetStringAsync($"/Calculation/GetViewCalculateWireDtn?wireId={_calc.Data.Wire}"));
        }

        [Fact]
        public async Task WireDtn_OfADiameterInCentimetres_IsNearThePueCurrent()
        {
            var client = await _calc.Prepare(_site);
            // A separate wire whose diameter is 1,14, which the test name reads as centimetres, is
            // created so that the current shows whether the diameter unit is handled.
            var wire = Id(await Post(client, "/Wire/EditRow", ("Name", "АС-70/11 см"), ("TypeWireId", "0f7d2598-88c5-4a6e-bb43-7b30a2cd91e5"),
                ("SquareAluminiumRated", "70"), ("SquareSteelRated", "11"), ("SquareAluminium", "68"), ("SquareSteel", "11,3"), ("Diameter", "1,14"),
                ("Resistivity20", "0,422"), ("SpecificMassAluminium", "188"), ("SpecificMassSteel", "88"), ("BrakingForce", "24130"),
                ("EmergencyHeatingTemperature", "90"), ("PermissibleHeatingTemperature", "70"), ("NumberOfCoils", "2")));

            // The page is JSON whose result property holds the HTML table.
            var html = JsonDocument.Parse(await client.GetStringAsync($"/Calculation/GetViewCalculateWireDtn?wireId={wire}")).RootElement.GetProperty("result").GetString();
            // столбцы -20 ... 45 °C, десятый - +25 °C; по ПУЭ-7 (табл. 1.3.29) АС-70/11 держит 265 А
            var current = Regex.Matches(Regex.Match(html, "Длительно допустимый ток, А</td>(.*?)</tr>").Groups[1].Value, "<td>([0-9]+)</td>")[9].Groups[1].Value;
            // Accepts 265 ± 15 %, i.e. 225.25 to 304.75 A.
            Assert.InRange(double.Parse(current), 265 * 0.85, 265 * 1.15);
        }

        [Fact]
        public async Task LineEndEquipment_CurrentsOfTheLineAndOfTheGroup()
        {
            var client = await _calc.Prepare(_site);

            var terminals = await client.GetStringAsync($"/Calculation/GetViewTerminalEquipment?lineId={_calc.Data.Line}&pue=true");
            Assert.Contains("Наименьший", terminals);
            // по ПУЭ-7 провод АС-240/32 держит 605 А при +25 °C
            Assert.Contains("605", terminals);
            Assert.Contains("ПС А", await client.GetStringAsync($"/Calculation/GetViewCalculateGrLine?wireIds={_calc.Data.Wire}&typeReport=both"));
            // Requires a first entry with typeCurrent 1 or 2 and a current whose first digit is
            // not zero.
            Assert.Matches("\"typeCurrent\":[12],\"current\":[1-9]", await client.GetStringAsync($"/Calculation/GetMinCurrents?lineId={_calc.Data.Line}&calcMode=3"));
        }

        [Fact]
        public async Task Calculation_OfALineWithoutSpans_ExplainsWhy()
        {
            var client = await _calc.Prepare(_site);
            // A second line created without spans, so both requests see a line that has none.
            var empty = await SiteData.Line(client, "C-502");

            Assert.Contains("Для заданной линии нет пролетов", await client.GetStringAsync($"/Calculation/GetViewTerminalEquipment?lineId={empty.Line}"));
            // пролёт без провода не сохраняется
            Assert.Contains("\"success\":false", await Post(client, "/Span/EditRow", ("LineId", empty.Line), ("SortNumber", "1"), ("NumberSupport1", "1"),
                ("NumberSupport2", "2"), ("LengthSpan", "300"), ("TypeTerrainId", empty.Terrain)));
        }
    }
}
