/*
 * Integration tests that drive the site's reference-data pages over HTTP as an administrator. Each
 * test posts form fields to the add, edit or remove actions. It then reads the LoadRows listing or
 * a lookup endpoint back as text and asserts on JSON fragments or on status codes. The uniqueness
 * and sort-number checks answer Conflict for a refused value and OK for an accepted one. The class
 * sits in the "Database" collection, and xUnit never runs tests of one collection in parallel.
 */
using System.Net;
using System.Threading.Tasks;
using Xunit;
using static SYVIRO.Tests.SiteFixture;

namespace SYVIRO.Tests
{
    [Collection("Database")]
    public class ReferencePagesTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture _site;

        public ReferencePagesTests(SiteFixture site)
        {
            _site = site;
        }

        /// <summary>
        /// Posts the paging form that the listing reads: the first page of up to 20 rows, ascending
        /// by sidx, filtered by searchText on the name column. Soft-deleted rows are listed only
        /// when deleted is true. The raw response body is returned for text matching.
        /// </summary>
        private static Task<string> Rows(System.Net.Http.HttpClient client, string controller, string search, bool deleted = false, string sidx = "name") =>
            Post(client, $"/{controller}/LoadRows", ("sidx", sidx), ("sord", "asc"), ("page", "1"), ("rows", "20"),
                ("searchText", search), ("isShowDeleted", deleted ? "true" : "false"), ("searchCol", "name"));

        [Fact]
        public async Task VoltageClass_AddEditSearchRemoveAndDuplicateRefused()
        {
            var client = await _site.Admin();

            // No Id field is posted here, so EditRow creates a record, and Id takes the new
            // record's id from the response.
            var id = Id(await Post(client, "/VoltageClass/EditRow", ("Name", "500"), ("IsDel", "false")));
            // The name comes back as a JSON number, so 500 appears without quotes.
            Assert.Contains("\"name\":500", await Rows(client, "VoltageClass", "500"));

            // Posting the same Id edits the record, and the comma decimal "750,5" is expected back
            // as 750.5.
            await Post(client, "/VoltageClass/EditRow", ("Id", id), ("Name", "750,5"), ("IsDel", "false"));
            Assert.Contains("\"name\":750.5", await Rows(client, "VoltageClass", "750"));
            // Without an id, the stored 750.5 counts as a duplicate (Conflict). With the record's
            // own id it is accepted (OK), so saving a record under its unchanged name passes.
            Assert.Equal(HttpStatusCode.Conflict, (await client.GetAsync("/VoltageClass/IsUniqueName?nameObj=750.5")).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"/VoltageClass/IsUniqueName?nameObj=750.5&id={id}")).StatusCode);

            // Removal is soft: the row leaves the normal listing but still appears when deleted
            // rows are shown.
            await Post(client, "/VoltageClass/RemoveRow", ("id", id));
            Assert.DoesNotContain(id, await Rows(client, "VoltageClass", "750"));
            Assert.Contains(id, await Rows(client, "VoltageClass", "750", deleted: true));
        }

        [Fact]
        public async Task TypeWire_SavedEditedAndRemovedUnlessWiresUseIt()
        {
            var client = await _site.Admin();
            var id = Id(await Post(client, "/TypeWire/EditRow", ("Brand", "АЖС"), ("Name", "Проба"), ("IsDel", "false")));

            await Post(client, "/TypeWire/SaveEditedTypeWire", ("Id", id), ("Brand", "АЖС"), ("Name", "Проба 2"), ("IsDel", "false"));
            Assert.Contains("Проба 2", await Rows(client, "TypeWire", "Проба"));
            // The brand is checked in lower case against the stored АЖС and is still refused, so
            // the test expects the uniqueness check to ignore case.
            Assert.Equal(HttpStatusCode.Conflict, (await client.GetAsync("/TypeWire/IsUniqueBrand?nameObj=ажс")).StatusCode);

            // The type is used by no wire, so IsApplyDelete must report success before
            // RemoveTypeWire is called.
            Assert.Contains("\"success\":true", await client.GetStringAsync($"/TypeWire/IsApplyDelete?id={id}&isDel=true"));
            await Post(client, "/TypeWire/RemoveTypeWire", ("ids", id));
            Assert.DoesNotContain(id, await Rows(client, "TypeWire", "Проба"));
        }

        [Fact]
        public async Task SortNumbers_AreCheckedAndRenumberedOnInsert()
        {
            var client = await _site.Admin();
            // Sort numbers start at 1, so 0 is refused.
            Assert.Equal(HttpStatusCode.Conflict, (await client.GetAsync("/TypeAirPolution/IsCorrectSortNum?sortNum=0")).StatusCode);

            // новая запись на первом месте сдвигает остальные: сначала засеянные «Чистая атмосфера» (1) и «Атмосфера промышленного города» (2)
            await Post(client, "/TypeAirPolution/EditRow", ("SortNumber", "1"), ("Name", "Морская атмосфера"), ("IsDel", "false"));
            // Sorting by num lets the regex check the order of the three rows, not just their
            // presence.
            var rows = await Rows(client, "TypeAirPolution", "атмосфера", sidx: "num");
            Assert.Matches("\"num\":1,\"name\":\"Морская атмосфера\".*\"num\":2,\"name\":\"Чистая атмосфера\".*\"num\":3,\"name\":\"Атмосфера промышленного города\"", rows);

            // Counts rows by their "num" fields in an unfiltered listing. The accepted sort
            // numbers are then 1 to count + 1: with 5 rows, 6 is accepted and 7 is refused.
            var count = System.Text.RegularExpressions.Regex.Matches(await Rows(client, "TypeAirPolution", ""), "\"num\":").Count;
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"/TypeAirPolution/IsCorrectSortNum?sortNum={count + 1}")).StatusCode);
            Assert.Equal(HttpStatusCode.Conflict, (await client.GetAsync($"/TypeAirPolution/IsCorrectSortNum?sortNum={count + 2}")).StatusCode);
        }

        [Fact]
        public async Task Lookups_ReturnSeededAndAddedRows()
        {
            var client = await _site.Admin();
            // A barrier type is added, so that lookup must return a row added during the test,
            // while the other lookups are checked for seeded rows.
            await Post(client, "/TypeBarrier/EditRow", ("SortNumber", "1"), ("Name", "Канал"), ("IsDel", "false"));

            Assert.Contains("\"text\":\"Канал\"", await client.GetStringAsync("/Reference/GetListTypeBarrier"));
            Assert.Contains("\"text\":\"Не учитывается\"", await client.GetStringAsync("/Reference/GetListAirPolution"));
            Assert.Contains("\"text\":\"ПУЭ-7\"", await client.GetStringAsync("/Reference/GetListAllowableDirectory"));
            // The text must be paired with id 3 here, not merely be present.
            Assert.Contains("\"id\":3,\"text\":\"При заданной температуре окружающего воздуха\"", await client.GetStringAsync("/Reference/GetListDistanceTemperatureNorming"));
        }
    }
}
