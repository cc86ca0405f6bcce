/*
 * Drives the department, line and line-equipment pages of the site over HTTP as the administrator
 * or as a department user. Data is created with the same form posts a browser would send, and the
 * tests check the JSON or status codes that come back. The helpers Dc and Line build a department
 * and a line and return the id that Id takes from each response, so the tests chain them: a
 * department first, then lines under it, then equipment on a line. Post, Id and the clients come
 * from SiteFixture, and a few tests read the database directly through MVLContext.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using SYVIRO.Models;
using Xunit;
using static SYVIRO.Tests.SiteFixture;

namespace SYVIRO.Tests
{
    /// <summary>
    /// Test classes in the "Database" collection share one database, and xUnit runs the classes of
    /// a collection one after another, not in parallel, so data one test leaves stays visible to
    /// the next.
    /// </summary>
    [Collection("Database")]
    public class LinesTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// Default ParentID for new departments; Dc uses it when no parent is given, and the rename
        /// test posts it again so the department keeps the same parent.
        /// </summary>
        private const string IA = "5d311666-baee-4be4-b272-eed49e857548";
        private readonly SiteFixture _site;

        public LinesTests(SiteFixture site)
        {
            _site = site;
        }

        /// <summary>
        /// Posts only a name and a parent, with no Id, so a new record is created; passing an
        /// existing department id as the parent (as done with mes) nests the new one under it.
        /// </summary>
        private static async Task<string> Dc(HttpClient client, string name, string parent = IA) =>
            Id(await Post(client, "/Dc/EditDc", ("Name", name), ("ParentID", parent)));

        /// <summary>
        /// Every call also creates a new voltage class named "220" and links the line to it, so two
        /// lines mean two voltage classes. The department id goes into both editDcId and idDcs.
        /// </summary>
        private static async Task<string> Line(HttpClient client, string dc, string number, string from, string to, int sortNumber = 1)
        {
            var voltage = Id(await Post(client, "/VoltageClass/EditRow", ("Name", "220"), ("IsDel", "false")));
            return Id(await Post(client, "/Line/EditRow", ("UniqueLineID", number), ("StateLineID", "1"), ("NameFrom", from), ("NameTo", to),
                ("VoltageClassId", voltage), ("SortNumber", sortNumber.ToString()),
                ("TypeEquipmentConnection", "1"), ("editDcId", dc), ("idDcs", dc)));
        }

        [Fact]
        public async Task Departments_CreatedRenamedFoundAndRemoved()
        {
            var client = await _site.Admin();
            var mes = await Dc(client, "МЭС Волги");
            var pmes = await Dc(client, "Самарское ПМЭС", mes);

            // A taken name, here the one just created, is answered with 409 Conflict.
            Assert.Equal(HttpStatusCode.Conflict, (await client.GetAsync("/Dc/IsUniqueName?objName=Самарское ПМЭС")).StatusCode);
            // Posting with Id renames the existing record rather than adding one; the parent stays
            // mes.
            await Post(client, "/Dc/EditDc", ("Id", pmes), ("Name", "Средне-Волжское ПМЭС"), ("ParentID", mes));
            var tree = await client.GetStringAsync("/Dc/LoadDcTree?typeLoad=dc");
            Assert.Contains($"\"id\":\"{pmes}\",\"parent\":\"{mes}\",\"text\":\"Средне-Волжское ПМЭС\",\"type\":\"pmes\"", tree);
            // The search term is lower-case and only part of the new name, yet the result must
            // contain mes, the parent of the matching department.
            Assert.Contains(mes, await client.GetStringAsync("/Dc/SearchTreeAsync?text=" + Uri.EscapeDataString("волжское")));

            // mes still has pmes under it, so removal is refused with the related-departments
            // message and nothing is deleted.
            Assert.Contains("Отредактируйте все связанные подразделения", await Post(client, "/Dc/RemoveDc", ("dcId", mes)));
            // With isIgnore true the department is removed and its name is written to
            // ImportIgnoreSettings, which is checked through the database below.
            await Post(client, "/Dc/RemoveDc", ("dcId", pmes), ("isIgnore", "true"));
            Assert.DoesNotContain(pmes, await client.GetStringAsync("/Dc/LoadDcTree?typeLoad=dc"));
            using var db = new MVLContext();
            // The ignore entry must hold the name after renaming, not the first one.
            Assert.True(db.ImportIgnoreSettings.Any(x => x.Value == "Средне-Волжское ПМЭС" && x.TypeIgnore == ETypeIgnore.Dc));
        }

        [Fact]
        public async Task Department_RenamedKeepsItsLinesAndUsers()
        {
            var client = await _site.Admin();
            var dc = await Dc(client, "ПМЭС до переименования");
            var line = await Line(client, dc, "R-101", "Кашира", "Ступино");
            // A user attached to the department; after the rename this user must still point to
            // the same id.
            await _site.User("renamed-dc-user", Guid.Parse(dc));

            // Only the name changes; Id and ParentID stay, so lines and users keyed by the id must
            // follow it.
            await Post(client, "/Dc/EditDc", ("Id", dc), ("Name", "ПМЭС после переименования"), ("ParentID", IA));

            Assert.Contains(line, await client.GetStringAsync($"/Line/LoadRows?sidx=sortNum&sord=asc&dcLineId={dc}"));
            using var db = new MVLContext();
            Assert.True(db.Users.Any(x => x.UserName == "renamed-dc-user" && x.DcId == Guid.Parse(dc)));
        }

        [Fact]
        public async Task Lines_AddedEditedListedClearedAndRemoved()
        {
            var client = await _site.Admin();
            var dc = await Dc(client, "ПМЭС линий");
            var first = await Line(client, dc, "T-101", "Шатура", "Рошаль");
            // The second line gets sort number 2, so the ascending listing below has a fixed
            // order: 1, then 2.
            var second = await Line(client, dc, "T-102", "Рошаль", "Егорьевск", 2);

            // The number was saved as "T-101" and is asked for as "t-101", so the check must
            // ignore letter case to answer Conflict.
            Assert.Equal(HttpStatusCode.Conflict, (await client.GetAsync("/Line/IsUniqueLineNumber?numObj=t-101")).StatusCode);
            // The sort number is checked within the department passed as dcId.
            Assert.Equal(HttpStatusCode.Conflict, (await client.GetAsync($"/Line/IsUniqueSortNumber?sortNumObj=2&dcId={dc}")).StatusCode);
            await Post(client, "/Line/UpdateTypeConnection", ("id", second), ("conn", "4"));
            Assert.Contains("\"success\":true", await Post(client, "/Line/ClearLine", ("lineid", second)));

            var rows = await client.GetStringAsync($"/Line/LoadRows?sidx=sortNum&sord=asc&dcLineId={dc}");
            // The pattern requires first before second in ascending order, and connection type 4
            // must still be on the row after ClearLine.
            Assert.Matches($"\"id\":\"{first}\",\"sortNumber\":1,.*\"id\":\"{second}\",\"sortNumber\":2,.*\"typeConnection\":4", rows);

            await Post(client, "/Line/RemoveRow", ("id", first));
            Assert.DoesNotContain(first, await client.GetStringAsync($"/Line/LoadRows?sidx=sortNum&sord=asc&dcLineId={dc}"));
        }

        [Fact]
        public void Line_ImportedWithAnotherVoltageClass_IsAChange()
        {
            var imported = new Line { Name = "ВЛ 110 кВ А - Б", VoltageClassId = Guid.NewGuid() };
            // The two lines differ only in VoltageClassId (two fresh Guids), so IsChange must
            // report a change from that field alone.
            Assert.True(imported.IsChange(new Line { Name = "ВЛ 110 кВ А - Б", VoltageClassId = Guid.NewGuid() }, true));
        }

        [Fact]
        public async Task LineSortNumber_IsNextAfterTheLargestInTheDepartment()
        {
            var client = await _site.Admin();
            var dc = await Dc(client, "ПМЭС нумерации");
            // An empty department yields 1.
            Assert.Contains("\"result\":1", await client.GetStringAsync($"/Line/GetMaxNum?dcId={dc}"));

            await Line(client, dc, "N-105", "А", "Б", 5);
            // The result is the largest number plus one, not the count plus one: with a single
            // line numbered 5 the answer is 6, where counting would give 2.
            Assert.Contains("\"result\":6", await client.GetStringAsync($"/Line/GetMaxNum?dcId={dc}"));
        }

        [Fact]
        public async Task LineEquipment_AtBothEndsSwitchedMovedAndRemoved()
        {
            var client = await _site.Admin();
            var line = await Line(client, await Dc(client, "ПМЭС оборудования"), "E-201", "Шатура", "Рошаль");
            // The wire's Diameter is sent with a decimal comma. The local Equipment function
            // builds one row's form fields, varying only the end (Position), type, equipment and
            // workplace code.
            var wire = Id(await Post(client, "/Wire/EditRow", ("Name", "АС-150/24 шина"), ("SquareAluminiumRated", "150"), ("SquareSteelRated", "24"),
                ("Diameter", "1,71"), ("BrakingForce", "52000"), ("EmergencyHeatingTemperature", "90"), ("PermissibleHeatingTemperature", "70")));
            (string, string)[] Equipment(string position, string type, string equipment, string code) => new[]
            {
                ("LineId", line), ("Position", position), ("Group", "1"), ("EquipmentTypeId", type), ("EquipmentId", equipment),
                ("CodeWorkingPlace", code), ("Count", "1"), ("IsWork", "true")
            };
            var bus = Id(await Post(client, "/LineEquipment/EditRow", Equipment("1", "966fa288-e188-4deb-a8ad-45f11571db3e", wire, "K-1")));
            var endBus = Id(await Post(client, "/LineEquipment/EditRow", Equipment("2", "966fa288-e188-4deb-a8ad-45f11571db3e", wire, "K-2")));
            // K-1 is taken by the row just saved, so the code check answers Conflict.
            Assert.Equal(HttpStatusCode.Conflict, (await client.GetAsync("/LineEquipment/IsUniqueCode?code=K-1")).StatusCode);

            await Post(client, "/LineEquipment/ChangeWorkStatus", ("id", bus), ("status", "false"));
            // The row was saved in group 1; after this call it is expected in group 2 at end 1.
            await client.GetStringAsync($"/LineEquipment/ChangeGroupTerminal?elemTerminalId={bus}");
            // The wire's id must appear both as equipmentId and as wireId, together with the
            // wire's name.
            Assert.Contains($"\"id\":\"{bus}\",\"equipmentId\":\"{wire}\",\"wireId\":\"{wire}\",\"equipmentName\":\"АС-150/24 шина\"",
                await client.GetStringAsync($"/LineEquipment/LoadLineEquipment?lineId={line}&number=1&group=2"));
            Assert.Contains("\"isWork\":false", await client.GetStringAsync($"/LineEquipment/LoadLineEquipment?lineId={line}&number=1&group=2"));

            await Post(client, "/LineEquipment/RemoveRow", ("id", endBus));
            // RemoveRangeRow takes ids rather than id; after both removals each end must list the
            // literal "[]".
            await Post(client, "/LineEquipment/RemoveRangeRow", ("ids", bus));
            Assert.Equal("[]", await client.GetStringAsync($"/LineEquipment/LoadLineEquipment?lineId={line}&number=1&group=2"));
            Assert.Equal("[]", await client.GetStringAsync($"/LineEquipment/LoadLineEquipment?lineId={line}&number=2&group=1"));
        }

        [Fact]
        public async Task LineRow_ForEditingCountsItsSpans()
        {
            var client = await _site.Admin();
            var data = await SiteData.Line(client, "L-601");
            await SiteData.Span(client, data, 1, "1", "2");
            await SiteData.Span(client, data, 2, "2", "3");

            // Two spans were added above, so the editing row must report 2 under "span".
            Assert.Contains("\"span\":2", await client.GetStringAsync($"/Line/LoadLineRow?lineId={data.Line}"));
        }

        /// <summary>
        /// Puts one row at end 2, group 1, using the line's wire and no workplace code, and returns
        /// both ids so a test can query that row from either end.
        /// </summary>
        private static async Task<(string Line, string Element)> EquipmentAtTheEnd(HttpClient client, string number)
        {
            var data = await SiteData.Line(client, number);
            return (data.Line, Id(await Post(client, "/LineEquipment/EditRow", ("LineId", data.Line), ("Position", "2"), ("Group", "1"),
                ("EquipmentTypeId", "966fa288-e188-4deb-a8ad-45f11571db3e"), ("EquipmentId", data.Wire), ("Count", "1"), ("IsWork", "true"))));
        }

        [Fact]
        public async Task LineEquipment_RowsCarryTheirEnd()
        {
            var client = await _site.Admin();
            var (line, _) = await EquipmentAtTheEnd(client, "E-202");

            // Asking for end 2 must return the row with position 2.
            Assert.Contains("\"position\":2", await client.GetStringAsync($"/LineEquipment/LoadLineEquipment?lineId={line}&number=2&group=1"));
        }

        [Fact]
        public async Task EquipmentTypes_ForAnElementNoLongerAtThisEnd_AreStillListed()
        {
            var client = await _site.Admin();
            var (line, element) = await EquipmentAtTheEnd(client, "E-203");

            // The element sits at end 2, but the query names end 1; the answer must still be
            // success.
            Assert.Contains("\"success\":true", await client.GetStringAsync($"/LineEquipment/GetAllowableTypeEquipment?lineId={line}&number=1&group=1&idElement={element}"));
        }

        [Fact]
        public async Task LineEquipment_RemovedMeanwhile_IsNotReportedAsSaved()
        {
            var client = await _site.Admin();
            var (line, element) = await EquipmentAtTheEnd(client, "E-204");
            // The row is removed first, so the edit below targets an id that no longer exists.
            await Post(client, "/LineEquipment/RemoveRow", ("id", element));

            // The save must answer false instead of reporting success.
            Assert.Contains("\"success\":false", await Post(client, "/LineEquipment/EditRow", ("Id", element), ("LineId", line), ("Position", "2"), ("Group", "1"),
                ("EquipmentTypeId", "966fa288-e188-4deb-a8ad-45f11571db3e"), ("Count", "2"), ("IsWork", "true")));
        }

        [Fact]
        public async Task DepartmentUser_SeesOnlyTheLinesOfHisSubtree()
        {
            var admin = await _site.Admin();
            var own = await Dc(admin, "Своё ПМЭС");
            var other = await Dc(admin, "Чужое ПМЭС");
            await Line(admin, own, "V-301", "Своя А", "Своя Б");
            await Line(admin, other, "V-302", "Чужая А", "Чужая Б");

            // The user is attached to own only; the line tree shows lines as "From - To" text, so
            // the own line must appear and the other department's line must not.
            var user = await _site.User("estimator-own", Guid.Parse(own));
            var tree = await user.GetStringAsync("/Dc/LoadDcTree?typeLoad=line");
            Assert.Contains("Своя А - Своя Б", tree);
            Assert.DoesNotContain("Чужая А", tree);
        }
    }
}
