/*
 * Exercises the site's span, barrier, relief and metering pages over HTTP as a signed-in
 * administrator, using the shared site fixture. SiteData builds the records a test needs by
 * posting to the same edit forms a user would, and Id reads each new record's GUID from the JSON
 * reply. The tests pass those GUIDs to later posts and to LoadRows listings, then assert on
 * fragments of the returned JSON or HTML. Tests pass a number such as S-401 to SiteData.Line,
 * which puts it into the names it creates. Two tests call Span.IsChange directly, without the
 * site.
 */
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SYVIRO.Models;
using Xunit;
using static SYVIRO.Tests.SiteFixture;

namespace SYVIRO.Tests
{
    /// <summary>
    /// Линия с проводом и типом местности, созданная через страницы сайта
    /// </summary>
    public static class SiteData
    {
        /// <summary>
        /// Posts a DC, a voltage class, a terrain type and a wire, then a line that refers to the
        /// DC and voltage class by GUIDs read from the earlier replies, so these posts must stay in
        /// this order. Last, an AllowGround row ties the voltage class to the terrain with height
        /// 6, and its reply is not read. Span uses the returned tuple, and the barrier test uses
        /// its Voltage.
        /// </summary>
        public static async Task<(string Line, string Wire, string Terrain, string Voltage)> Line(HttpClient client, string number)
        {
            var dc = Id(await Post(client, "/Dc/EditDc", ("Name", "ПМЭС " + number), ("ParentID", "5d311666-baee-4be4-b272-eed49e857548")));
            var voltage = Id(await Post(client, "/VoltageClass/EditRow", ("Name", "110"), ("IsDel", "false")));
            var terrain = Id(await Post(client, "/TypeTerrain/EditRow", ("SortNumber", "1"), ("Name", "Местность " + number), ("IsDel", "false")));
            // Decimal fields are sent with a comma as the separator; the barrier test shows the
            // site reading "4,5" back as 4.5.
            var wire = Id(await Post(client, "/Wire/EditRow", ("Name", "АС-240/32 " + number), ("TypeWireId", "0f7d2598-88c5-4a6e-bb43-7b30a2cd91e5"),
                ("SquareAluminiumRated", "240"), ("SquareSteelRated", "32"), ("SquareAluminium", "244"), ("SquareSteel", "31,7"), ("Diameter", "2,16"),
                ("Resistivity20", "0,1182"), ("SpecificMassAluminium", "671"), ("SpecificMassSteel", "250"), ("BrakingForce", "75050"),
                ("EmergencyHeatingTemperature", "90"), ("PermissibleHeatingTemperature", "70"), ("NumberOfCoils", "2")));
            // Both editDcId and idDcs carry the new DC's id, and the number passed in becomes the
            // line's UniqueLineID.
            var line = Id(await Post(client, "/Line/EditRow", ("UniqueLineID", number), ("StateLineID", "1"), ("NameFrom", "ПС А"), ("NameTo", "ПС Б"),
                ("VoltageClassId", voltage), ("SortNumber", "1"), ("TypeEquipmentConnection", "1"), ("editDcId", dc), ("idDcs", dc)));
            await Post(client, "/AllowGround/EditRow", ("VoltageClassId", voltage), ("TypeTerrainId", terrain), ("Height", "6"), ("CurrentNorming", "0"), ("TemperatureNorming", "0"));
            return (line, wire, terrain, voltage);
        }

        /// <summary>
        /// Creates one span on the line from data, between supports from and to, with the tuple's
        /// wire and terrain and a default length of 300. sortNumber sets its position on the line,
        /// and the new span's GUID is returned.
        /// </summary>
        public static async Task<string> Span(HttpClient client, (string Line, string Wire, string Terrain, string Voltage) data, int sortNumber, string from, string to, string length = "300")
        {
            return Id(await Post(client, "/Span/EditRow", ("LineId", data.Line), ("SortNumber", sortNumber.ToString()), ("NumberSupport1", from), ("NumberSupport2", to),
                ("LengthSpan", length), ("WireId", data.Wire), ("CountWire", "1"), ("Phase", "A"), ("TypeTerrainId", data.Terrain),
                ("HeightSupport1", "20"), ("HeightSupport2", "20"), ("Altitude1", "100"), ("Altitude2", "100"), ("GeographicLatitude", "55,5"),
                ("OrientationSpan", "45"), ("IndexAreaIce", "1"), ("IndexAreaDownWind", "2"), ("TemperatureNormingValue", "40")));
        }

        /// <summary>Замер по одной точке в середине пролёта; вторая точка - если задана её высота</summary>
        public static async Task<string> Metering(HttpClient client, string span, string height1, string height2 = null, string current = "100")
        {
            var form = new System.Collections.Generic.List<(string, string)>
            {
                ("SpanId", span), ("DateMetering", "15.06.2021"), ("AirTemperature", "20"), ("WindSpeed", "0"), ("WindDirection", "90"), ("Curent", current),
                ("TypeAirPolutionId", "e2a2dbc7-30ba-41ef-8c14-6ab369bf6869"), ("Using", "true"),
                ("Points[0].Distance", "150"), ("Points[0].Height", height1), ("Points[0].Altitude", "100")
            };
            if (height2 != null)
            {
                // For a two-point metering, a second Points[0].Distance of 100 is appended with
                // point 1 at distance 200 and a fresh GUID as its Id. Removing index 8 then drops
                // the original 150 entry, so the form ends up with point 0 at 100, point 1 at 200
                // and no duplicate key.
                form.AddRange(new[] { ("Points[0].Distance", "100"), ("Points[1].Id", System.Guid.NewGuid().ToString()), ("Points[1].Distance", "200"), ("Points[1].Height", height2), ("Points[1].Altitude", "100") });
                // Removing by index only works while the initializer keeps Points[0].Distance with
                // value 150 in ninth place (index 8).
                form.RemoveAt(8);
            }
            return Id(await Post(client, "/MeteringConditionPoint/EditRow", form.ToArray()));
        }
    }

    /// <summary>
    /// Shares the Database collection, so it does not run in parallel with other classes in that
    /// collection. xUnit creates one SiteFixture for the class and shares it across all its tests.
    /// </summary>
    [Collection("Database")]
    public class SpansTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture _site;

        public SpansTests(SiteFixture site)
        {
            _site = site;
        }

        /// <summary>
        /// Reads a span's child listing, sorted ascending by distance. For MeteringConditionPoint,
        /// param "0" gives the one-point meterings and "1" the two-point ones, as the metering
        /// tests below show.
        /// </summary>
        private static Task<string> Rows(HttpClient client, string controller, string span, string param = "") =>
            client.GetStringAsync($"/{controller}/LoadRows?sidx=distance&sord=asc&spanId={span}&param={param}");

        [Fact]
        public async Task Spans_AreRenumberedWhenTheMiddleOneIsRemoved()
        {
            var client = await _site.Admin();
            var data = await SiteData.Line(client, "S-401");
            await SiteData.Span(client, data, 1, "1", "2");
            var middle = await SiteData.Span(client, data, 2, "2", "3");
            var last = await SiteData.Span(client, data, 3, "3", "4");
            // Posting EditRow with the existing Id updates the middle span instead of adding a
            // fourth; only the length changes, from 300 to 285.
            await Post(client, "/Span/EditRow", ("Id", middle), ("LineId", data.Line), ("SortNumber", "2"), ("NumberSupport1", "2"), ("NumberSupport2", "3"),
                ("LengthSpan", "285"), ("WireId", data.Wire), ("CountWire", "1"), ("TypeTerrainId", data.Terrain), ("HeightSupport1", "20"), ("HeightSupport2", "20"));
            Assert.Contains("\"lengthSpan\":285", await client.GetStringAsync($"/Span/LoadRows?sidx=number&sord=asc&lineId={data.Line}"));

            await Post(client, "/Span/RemoveRow", ("id", middle));
            var rows = await client.GetStringAsync($"/Span/LoadRows?sidx=number&sord=asc&lineId={data.Line}");
            Assert.DoesNotContain(middle, rows);
            // After span 2 of 3 is removed, the former third span must carry sortNumber 2, so the
            // numbering closes the gap. The match also needs id to come directly before sortNumber
            // in the JSON.
            Assert.Contains($"\"id\":\"{last}\",\"sortNumber\":2", rows);
            // The line history must still name the DC created by SiteData.Line.
            Assert.Contains("ПМЭС S-401", await client.GetStringAsync($"/Span/LoadHistoryLine?lineId={data.Line}"));
        }

        [Fact]
        public async Task Span_RemovedMeanwhile_IsNotReportedAsSaved()
        {
            var client = await _site.Admin();
            var data = await SiteData.Line(client, "S-406");
            var span = await SiteData.Span(client, data, 1, "1", "2");
            await Post(client, "/Span/RemoveRow", ("id", span));

            // Editing a span that has already been removed must answer success false in the reply
            // body.
            Assert.Contains("\"success\":false", await Post(client, "/Span/EditRow", ("Id", span), ("LineId", data.Line), ("SortNumber", "1"), ("NumberSupport1", "1"),
                ("NumberSupport2", "2"), ("LengthSpan", "285"), ("WireId", data.Wire), ("CountWire", "1"), ("TypeTerrainId", data.Terrain)));
        }

        [Fact]
        public async Task Barrier_RemovedMeanwhile_IsNotReportedAsSaved()
        {
            var client = await _site.Admin();
            var span = await SiteData.Span(client, await SiteData.Line(client, "S-407"), 1, "1", "2");
            // A barrier needs a barrier type, which is created here with the line number in its
            // name.
            var type = Id(await Post(client, "/TypeBarrier/EditRow", ("SortNumber", "1"), ("Name", "Дорога S-407"), ("IsDel", "false")));
            var barrier = Id(await Post(client, "/Barrier/EditRow", ("SpanId", span), ("TypeBarrierId", type), ("DistanceBarrier", "120"), ("HeightBarrier", "1"), ("Altitude", "100")));
            await Post(client, "/Barrier/RemoveRow", ("id", barrier));

            // This is the same update a live barrier would accept, but after removal it must fail.
            Assert.Contains("\"success\":false", await Post(client, "/Barrier/EditRow", ("Id", barrier), ("SpanId", span), ("TypeBarrierId", type),
                ("DistanceBarrier", "120"), ("HeightBarrier", "4,5"), ("Altitude", "100")));
        }

        /// <summary>
        /// Each URL leaves out sord and ends with a fresh GUID that matches no record; the listing
        /// must report success false in its body.
        /// </summary>
        [Theory]
        [InlineData("/Span/LoadRows?sidx=number&lineId=")]
        [InlineData("/Barrier/LoadRows?sidx=distance&spanId=")]
        [InlineData("/Line/LoadRows?sidx=sortNum&dcLineId=")]
        public async Task Rows_RequestedWithoutASortOrder_ReportTheFailure(string url)
        {
            var client = await _site.Admin();

            Assert.Contains("\"success\":false", await client.GetStringAsync(url + System.Guid.NewGuid()));
        }

        [Fact]
        public void Span_OnlySupportNumbersChanged_IsAChange()
        {
            // Spans that differ only in their support numbers must count as changed.
            Assert.True(new Span { NumberSupport1 = "1а", NumberSupport2 = "2а" }.IsChange(new Span { NumberSupport1 = "1", NumberSupport2 = "2" }));
        }

        [Fact]
        public void Span_OnlyWindTerrainChanged_IsAChange()
        {
            // Two TypeTerrainForWindId values taken from different groups of
            // GuideHelper.TypeTerrainWind must count as a change on their own.
            Assert.True(new Span { TypeTerrainForWindId = MvlHelper.GuideHelper.TypeTerrainWind.Pue7.Plain }
                .IsChange(new Span { TypeTerrainForWindId = MvlHelper.GuideHelper.TypeTerrainWind.Pue6.Plain }));
        }

        [Fact]
        public async Task Barrier_ShowsTheAllowableDistanceOfItsVoltageClass()
        {
            var client = await _site.Admin();
            var data = await SiteData.Line(client, "S-402");
            var span = await SiteData.Span(client, data, 1, "1", "2");
            var type = Id(await Post(client, "/TypeBarrier/EditRow", ("SortNumber", "1"), ("Name", "Дорога S-402"), ("IsDel", "false")));
            // An AllowBarrier row for the line's voltage class and this barrier type sets the
            // allowable height 7, which the barrier listing is expected to show.
            await Post(client, "/AllowBarrier/EditRow", ("VoltageClassId", data.Voltage), ("TypeBarrierId", type), ("Height", "7"), ("CurrentNorming", "1"), ("TemperatureNorming", "3"));

            var barrier = Id(await Post(client, "/Barrier/EditRow", ("SpanId", span), ("TypeBarrierId", type), ("DistanceBarrier", "120"), ("HeightBarrier", "1"), ("Altitude", "100")));
            // The second post updates the barrier's height from 1 to 4,5.
            await Post(client, "/Barrier/EditRow", ("Id", barrier), ("SpanId", span), ("TypeBarrierId", type), ("DistanceBarrier", "120"), ("HeightBarrier", "4,5"), ("Altitude", "100"));
            var rows = await Rows(client, "Barrier", span);
            // The "4,5" that was posted comes back as the JSON number 4.5.
            Assert.Contains("\"heightObject\":4.5", rows);
            // The norming labels and the height of 7 come from the AllowBarrier row, matched
            // through the line's voltage class and the barrier type.
            Assert.Contains("\"strIType\":\"I=0\",\"strTemperatureNorming\":\"t=Зад. (40°С)\",\"height\":7", rows);

            await Post(client, "/Barrier/RemoveRow", ("id", barrier));
            // Once the barrier is removed, the listing is an empty JSON array.
            Assert.Equal("[]", await Rows(client, "Barrier", span));
        }

        [Fact]
        public async Task Reliefs_AreListedAndRemoved()
        {
            var client = await _site.Admin();
            var span = await SiteData.Span(client, await SiteData.Line(client, "S-403"), 1, "1", "2");
            // The relief at 200 is added before the one at 100, so the ordered list below checks
            // sorting rather than insertion order.
            await Post(client, "/Relief/EditRow", ("SpanId", span), ("Distance", "200"), ("Height", "98,5"));
            var first = Id(await Post(client, "/Relief/EditRow", ("SpanId", span), ("Distance", "100"), ("Height", "99")));

            // Without RegexOptions.Singleline the dots do not cross line breaks, so the "Нет"
            // entry and both reliefs must appear in this order on one line of the reply.
            Assert.Matches("Нет.*Расстояние от 1-ой опоры: 100, высота: 99.*Расстояние от 1-ой опоры: 200", await client.GetStringAsync($"/Relief/GetReliefList?spanId={span}"));
            await Post(client, "/Relief/RemoveRow", ("id", first));
            // Only the relief at 100 is removed, and its id must leave the listing.
            Assert.DoesNotContain(first, await Rows(client, "Relief", span));
        }

        [Fact]
        public async Task Metering_AddedUnusedStaysUnused()
        {
            var client = await _site.Admin();
            var span = await SiteData.Span(client, await SiteData.Line(client, "S-405"), 1, "1", "2");
            // Posts directly rather than through SiteData.Metering, because that helper always
            // sends Using true.
            await Post(client, "/MeteringConditionPoint/EditRow", ("SpanId", span), ("DateMetering", "16.06.2021"), ("AirTemperature", "20"), ("Curent", "100"),
                ("TypeAirPolutionId", "e2a2dbc7-30ba-41ef-8c14-6ab369bf6869"), ("Using", "false"),
                ("Points[0].Distance", "150"), ("Points[0].Height", "15"), ("Points[0].Altitude", "100"));

            // The metering must keep Using false in the one-point list.
            Assert.Contains("\"using_\":false", await Rows(client, "MeteringConditionPoint", span, "0"));
        }

        [Fact]
        public async Task Meterings_WithOneOrTwoPointsAreListedApartAndOneIsUsed()
        {
            var client = await _site.Admin();
            var span = await SiteData.Span(client, await SiteData.Line(client, "S-404"), 1, "1", "2");
            // SiteData.Metering creates both meterings with Using true.
            var one = await SiteData.Metering(client, span, "15");
            var two = await SiteData.Metering(client, span, "16", "16,5");

            // Param 0 must list only the one-point metering, and param 1 only the two-point one.
            var onePoint = await Rows(client, "MeteringConditionPoint", span, "0");
            Assert.Contains(one, onePoint);
            Assert.DoesNotContain(two, onePoint);
            Assert.Contains("\"sizeMidSpanH2\":\"16,5\"", await Rows(client, "MeteringConditionPoint", span, "1"));

            // Marking the one-point metering as used must clear the flag on the two-point one, so
            // both meterings of this span are not in use at once.
            await client.GetStringAsync($"/MeteringConditionPoint/ChangedUsingMetering?id={one}&spanId={span}&flag=true");
            Assert.Contains("\"using_\":false", await Rows(client, "MeteringConditionPoint", span, "1"));
            Assert.Contains("\"using_\":true", await Rows(client, "MeteringConditionPoint", span, "0"));

            // The stored point's GUID is read back from the listing, so the edit below updates
            // that point instead of adding another.
            var pointId = Regex.Match(await Rows(client, "MeteringConditionPoint", span, "0"), "\"pointId1\":\"([0-9a-f-]{36})\"").Groups[1].Value;
            await Post(client, "/MeteringConditionPoint/EditRow", ("Id", one), ("SpanId", span), ("DateMetering", "15.06.2021"), ("AirTemperature", "22"), ("Curent", "150"),
                ("TypeAirPolutionId", "e2a2dbc7-30ba-41ef-8c14-6ab369bf6869"), ("Using", "true"),
                ("Points[0].Id", pointId), ("Points[0].MeteringConditionsId", one), ("Points[0].Distance", "150"), ("Points[0].Height", "14,5"), ("Points[0].Altitude", "100"));
            // One post must update both a metering field (current 150) and the point's height
            // (14,5).
            Assert.Contains("\"amperage\":150", await Rows(client, "MeteringConditionPoint", span, "0"));
            Assert.Contains("\"sizeMidSpanH1\":\"14,5\"", await Rows(client, "MeteringConditionPoint", span, "0"));

            await Post(client, "/MeteringConditionPoint/RemoveRow", ("id", two));
            // Removing the two-point metering leaves the two-point list empty.
            Assert.Equal("[]", await Rows(client, "MeteringConditionPoint", span, "1"));
        }

        [Fact]
        public async Task Metering_WithANewSecondPointIsStoredWithBothPoints()
        {
            var client = await _site.Admin();
            var span = await SiteData.Span(client, await SiteData.Line(client, "S-406"), 1, "1", "2");
            // Point 1 is sent without an identifier, so it is new when the metering is created;
            // the metering must still be stored with both points.
            var two = Id(await Post(client, "/MeteringConditionPoint/EditRow", ("SpanId", span), ("DateMetering", "15.06.2021"), ("AirTemperature", "20"), ("Curent", "100"),
                ("TypeAirPolutionId", "e2a2dbc7-30ba-41ef-8c14-6ab369bf6869"), ("Using", "true"), ("Points[0].Distance", "100"), ("Points[0].Height", "16"), ("Points[0].Altitude", "100"),
                ("Points[1].Id", ""), ("Points[1].Distance", "200"), ("Points[1].Height", "16,5"), ("Points[1].Altitude", "100")));

            Assert.Contains(two, await Rows(client, "MeteringConditionPoint", span, "1"));
        }

        [Fact]
        public async Task Metering_EditedWithASecondPointGetsIt()
        {
            var client = await _site.Admin();
            var span = await SiteData.Span(client, await SiteData.Line(client, "S-407"), 1, "1", "2");
            var one = await SiteData.Metering(client, span, "15");
            // The existing point's GUID is taken from the one-point listing, so the edit keeps
            // that point.
            var pointId = Regex.Match(await Rows(client, "MeteringConditionPoint", span, "0"), "\"pointId1\":\"([0-9a-f-]{36})\"").Groups[1].Value;

            // Point 0 keeps its GUID and moves to distance 100, and point 1 is new. The metering
            // must then appear in the two-point list with an H2 of 17.
            await Post(client, "/MeteringConditionPoint/EditRow", ("Id", one), ("SpanId", span), ("DateMetering", "15.06.2021"), ("AirTemperature", "20"), ("Curent", "100"),
                ("TypeAirPolutionId", "e2a2dbc7-30ba-41ef-8c14-6ab369bf6869"), ("Using", "true"), ("Points[0].Id", pointId), ("Points[0].Distance", "100"), ("Points[0].Height", "15"),
                ("Points[0].Altitude", "100"), ("Points[1].Id", ""), ("Points[1].Distance", "200"), ("Points[1].Height", "17"), ("Points[1].Altitude", "100"));
            Assert.Contains("\"sizeMidSpanH2\":\"17\"", await Rows(client, "MeteringConditionPoint", span, "1"));
        }

        [Fact]
        public async Task Metering_RemovedMeanwhileIsNotEdited()
        {
            var client = await _site.Admin();
            var span = await SiteData.Span(client, await SiteData.Line(client, "S-408"), 1, "1", "2");

            // A random GUID as Id matches no metering, and the reply must carry the not-found
            // message.
            Assert.Contains("Замер не найден", await Post(client, "/MeteringConditionPoint/EditRow", ("Id", System.Guid.NewGuid().ToString()), ("SpanId", span), ("DateMetering", "15.06.2021"),
                ("AirTemperature", "20"), ("Curent", "100"), ("TypeAirPolutionId", "e2a2dbc7-30ba-41ef-8c14-6ab369bf6869"), ("Points[0].Distance", "150"), ("Points[0].Height", "15"), ("Points[0].Altitude", "100")));
        }

        [Fact]
        public async Task Metering_LocalOverheatingThatIsNotANumberIsNotTakenAsZero()
        {
            var client = await _site.Admin();
            var span = await SiteData.Span(client, await SiteData.Line(client, "S-409"), 1, "1", "2");
            await Post(client, "/MeteringConditionPoint/EditRow", ("SpanId", span), ("DateMetering", "15.06.2021"), ("AirTemperature", "20"), ("Curent", "100"), ("LocalOverheating", "нет"),
                ("TypeAirPolutionId", "e2a2dbc7-30ba-41ef-8c14-6ab369bf6869"), ("Points[0].Distance", "150"), ("Points[0].Height", "15"), ("Points[0].Altitude", "100"));

            // A LocalOverheating value that is not a number must be stored as null rather than 0.
            Assert.Contains("\"localOverheating\":null", await Rows(client, "MeteringConditionPoint", span, "0"));
        }
    }
}
