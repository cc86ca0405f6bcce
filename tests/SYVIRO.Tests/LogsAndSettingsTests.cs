/*
 * Checks the error log, the calculation log, user administration and site settings over HTTP,
 * reading the database directly where a page cannot show the result. Errors and calculations are
 * produced by calling calculation pages on lines built by SiteData, then looked up through the log
 * grids. The user test creates, signs in, blocks, edits and removes one account in order, each
 * step depending on the one before. The last test inspects the static ChangeSiteSetting delegate
 * on SiteSettings by reflection to see whether requests leave handlers attached.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SYVIRO.Models;
using Xunit;
using static SYVIRO.Tests.SiteFixture;

namespace SYVIRO.Tests
{
    [Collection("Database")]
    public class LogsAndSettingsTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// Role ids posted as Roles[0].RoleId; the names are used as they stand.
        /// </summary>
        private const string Calculator = "0bc1da6f-a271-4393-bb71-6319773ce77b";
        private const string Estimator = "fd6886d2-5a3e-4125-943a-fc76e4b26fe1";
        private readonly SiteFixture _site;

        public LogsAndSettingsTests(SiteFixture site)
        {
            _site = site;
        }

        [Fact]
        public async Task ErrorLog_FindsAnErrorByTypeAndDate()
        {
            var client = await _site.Admin();
            var line = await SiteData.Line(client, "L-601");
            // The line has no spans, so this call logs the no-spans error that the searches below
            // look for.
            await client.GetStringAsync($"/Calculation/GetViewTerminalEquipment?lineId={line.Line}");

            // The date search uses today's UTC date in yyyy-MM-dd form; the error was logged just
            // before.
            var byDate = await Post(client, "/Logs/LoadLogsRow", ("sidx", "dateLog"), ("sord", "desc"), ("page", "1"), ("rows", "50"),
                ("searchCol", "dateLog"), ("searchText", DateTime.UtcNow.ToString("yyyy-MM-dd")));
            Assert.Contains("Для заданной линии нет пролетов", byDate);
            // A search by event type with the text 0 must also find the error.
            Assert.Contains("Для заданной линии нет пролетов", await Post(client, "/Logs/LoadLogsRow", ("sidx", "dateLog"), ("sord", "desc"), ("page", "1"),
                ("rows", "50"), ("searchCol", "eventLogType"), ("searchText", "0")));
            // A date long past must not match, which shows the date filter really narrows the
            // rows.
            Assert.DoesNotContain("Для заданной линии нет пролетов", await Post(client, "/Logs/LoadLogsRow", ("sidx", "dateLog"), ("sord", "desc"), ("page", "1"),
                ("rows", "50"), ("searchCol", "dateLog"), ("searchText", "2001-01-01")));
        }

        [Fact]
        public async Task ErrorLog_FindsAnErrorByTheLocalDateItIsShownWith()
        {
            var client = await _site.Admin();
            var line = await SiteData.Line(client, "L-603");
            await client.GetStringAsync($"/Calculation/GetViewTerminalEquipment?lineId={line.Line}");

            // часовой пояс сервера, в котором местная дата уже не совпадает с датой UTC
            var tz = Environment.GetEnvironmentVariable("TZ");
            // After noon UTC, a UTC+14 zone is already on the next day; before noon, Etc/GMT+12
            // (UTC−12, because these zone names invert the sign) is still on the previous day. For
            // example, at 15:00 UTC on the 10th, Kiritimati reads 05:00 on the 11th.
            Environment.SetEnvironmentVariable("TZ", DateTime.UtcNow.Hour >= 12 ? "Pacific/Kiritimati" : "Etc/GMT+12");
            // The local zone is cached, so the cache is cleared for the new TZ to take effect, and
            // cleared again after the old value is restored.
            TimeZoneInfo.ClearCachedData();
            try
            {
                // The search text is the local date, which differs from the UTC date of the logged
                // error, so the site must match by the local date it displays.
                Assert.Contains("Для заданной линии нет пролетов", await Post(client, "/Logs/LoadLogsRow", ("sidx", "dateLog"), ("sord", "desc"), ("page", "1"), ("rows", "50"),
                    ("searchCol", "dateLog"), ("searchText", DateTime.Now.ToString("yyyy-MM-dd"))));
            }
            finally
            {
                // Restoring in finally keeps the changed zone from reaching other tests when the
                // assertion fails; a null tz removes the variable.
                Environment.SetEnvironmentVariable("TZ", tz);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public async Task CalculationLog_HoldsTheCalculationWithItsSteps()
        {
            var client = await _site.Admin();
            var data = await SiteData.Line(client, "L-602");
            var span = await SiteData.Span(client, data, 1, "1", "2");
            await SiteData.Metering(client, span, "15");
            // The line has one span with a metering, so a calculation can run; isUsedAltitude is
            // set on this request.
            await client.GetStringAsync($"/Calculation/GetViewCalculateLine?lineId={data.Line}&isUsedAltitude=true");

            // шаги сохраняются после ответа; расчёт натяжения провода пишет их под своей записью
            var found = false;
            // Polls up to 20 times, 250 ms apart, for about 5 seconds in all, before the assertion
            // fails.
            for (var attempt = 0; attempt < 20 && !found; attempt++)
            {
                await Task.Delay(250);
                var calculations = await Post(client, "/LogsCalculate/LoadCalculateRows", ("sidx", "date"), ("sord", "desc"), ("page", "1"), ("rows", "10"),
                    ("searchCol", "method"), ("searchText", "GetTensionWire"));
                // Each GetTensionWire entry in the list is opened and its steps are searched; one
                // entry with a SigmaR0 step is enough.
                foreach (Match id in Regex.Matches(calculations, "\"id\":\"([0-9a-f-]{36})\""))
                {
                    var steps = await Post(client, "/LogsCalculate/LoadStepCalculationRows", ("sidx", "date"), ("sord", "asc"), ("page", "1"), ("rows", "50"),
                        ("updateToken", id.Groups[1].Value), ("searchCol", ""), ("searchText", ""));
                    found |= steps.Contains("\"method\":\"SigmaR0\"");
                }
            }
            Assert.True(found);
        }

        [Fact]
        public async Task Users_AddedSignInBlockedRoleChangedAndRemoved()
        {
            var admin = await _site.Admin();
            // The local User function returns one account's form fields; an empty Id creates the
            // account, and the returned id edits it.
            var dc = Id(await Post(admin, "/Dc/EditDc", ("Name", "ПМЭС пользователей"), ("ParentID", "5d311666-baee-4be4-b272-eed49e857548")));
            (string, string)[] User(string id, string role, string blocked) => new[]
            {
                ("Id", id), ("UserName", "ivanov"), ("password", "Ivanov-123"), ("Email", "ivanov@localhost"), ("LastName", "Иванов"), ("Name", "Иван"),
                ("DcId", dc), ("Roles[0].RoleId", role), ("LockoutEnabled", blocked)
            };
            var id = Id(await Post(admin, "/SettingUser/EditRow", User("", Calculator, "false")));

            var client = _site.Client();
            // A successful sign-in answers with a redirect, not a page.
            Assert.Equal(HttpStatusCode.Redirect, (await _site.SignIn(client, "ivanov", "Ivanov-123")).StatusCode);
            Assert.Contains("\"dc\":\"ПМЭС пользователей\"", await client.GetStringAsync("/User/GetCurrentUserInfo"));

            await Post(admin, "/SettingUser/BlockUser", ("id", id), ("lockoutEnabled", "true"));
            // Once the account is blocked, sign-in returns a page with the blocked message instead
            // of the redirect.
            Assert.Contains("Пользователь заблокирован", await (await _site.SignIn(_site.Client(), "ivanov", "Ivanov-123")).Content.ReadAsStringAsync());

            // Same login and password, now with the Estimator role and LockoutEnabled set to true.
            await Post(admin, "/SettingUser/EditRow", User(id, Estimator, "true"));
            Assert.Contains($"\"roleId\":\"{Estimator}\"", await Post(admin, "/SettingUser/LoadRows", ("sidx", "login"), ("sord", "asc"), ("page", "1"),
                ("rows", "20"), ("searchCol", "login"), ("searchText", "ivanov")));

            await Post(admin, "/SettingUser/RemoveRow", ("id", id));
            using var db = new MVLContext();
            // RemoveRow must delete the account row itself, not only mark it.
            Assert.False(db.Users.Any(x => x.UserName == "ivanov"));
        }

        [Fact]
        public async Task Users_AreSortedByRole()
        {
            var admin = await _site.Admin();
            await _site.User("sorted1");

            // Sorting by role name must still return a result with a count.
            Assert.Contains("\"count\":", await Post(admin, "/SettingUser/LoadRows", ("sidx", "roleName"), ("sord", "asc"), ("page", "1"), ("rows", "20"), ("isShowDeleted", "false")));
        }

        [Fact]
        public async Task User_WithoutARoleGetsTheChosenRole()
        {
            var admin = await _site.Admin();
            await _site.User("norole1");
            var id = Regex.Match(await Post(admin, "/SettingUser/LoadRows", ("sidx", "login"), ("sord", "asc"), ("page", "1"), ("rows", "20"), ("isShowDeleted", "false"),
                ("searchCol", "login"), ("searchText", "norole1")), "\"id\":\"([0-9a-f-]{36})\"").Groups[1].Value;

            // Only the fields needed to save are posted, with no password; the role assigned is
            // Calculator.
            await Post(admin, "/SettingUser/EditRow", ("Id", id), ("UserName", "norole1"), ("Email", "norole1@localhost"), ("LastName", "norole1"), ("Name", "norole1"),
                ("DcId", "5d311666-baee-4be4-b272-eed49e857548"), ("Roles[0].RoleId", Calculator), ("LockoutEnabled", "false"));
            Assert.Contains($"\"roleId\":\"{Calculator}\"", await Post(admin, "/SettingUser/LoadRows", ("sidx", "login"), ("sord", "asc"), ("page", "1"), ("rows", "20"),
                ("isShowDeleted", "false"), ("searchCol", "login"), ("searchText", "norole1")));
        }

        [Fact]
        public async Task User_EditedAfterItWasRemovedIsNotAnError()
        {
            var admin = await _site.Admin();

            // The id is fresh, so no such user exists; the edit must still answer success.
            Assert.Contains("\"success\":true", await Post(admin, "/SettingUser/EditRow", ("Id", Guid.NewGuid().ToString()), ("UserName", "removed1"), ("Email", "removed1@localhost"),
                ("LastName", "Удалённый"), ("Name", "Пользователь"), ("DcId", "5d311666-baee-4be4-b272-eed49e857548"), ("Roles[0].RoleId", Calculator)));
        }

        [Fact]
        public async Task UsersPage_IsForTheAdministratorOnly()
        {
            var client = await _site.User("calculator2");

            var response = await client.GetAsync("/SettingUser/LoadRows?sidx=login&sord=asc&page=1&rows=20");
            // A non-administrator is redirected to the sign-in page instead of getting rows.
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.StartsWith("/Account/Login", response.Headers.Location.PathAndQuery);
        }

        [Fact]
        public async Task Settings_AreKeptInTheDatabase()
        {
            var client = await _site.Admin();
            // The form key ErrorLog is stored under the setting name PeriodErrorClear, which the
            // check below reads.
            await Post(client, "/SettingSite/SaveSettingSiteValue", ("data[Name]", "МВЛ тест"), ("data[ErrorLog]", "30"));
            // The PUE choice is saved by a GET that carries the chosen version id; GetPueVersions
            // must then mark that version as selected.
            await client.GetStringAsync("/SettingCalculation/SaveSetting?parametrs[pue]=bc8bb17f-a631-4bef-abf3-594ee6f03bc6");

            using var db = new MVLContext();
            Assert.Equal("МВЛ тест", db.Settings.Single(x => x.Name == "Name").Value);
            Assert.Equal("30", db.Settings.Single(x => x.Name == "PeriodErrorClear").Value);
            Assert.Contains("\"id\":\"bc8bb17f-a631-4bef-abf3-594ee6f03bc6\",\"text\":\"ПУЭ-7\",\"select\":true", await client.GetStringAsync("/SettingCalculation/GetPueVersions"));
            Assert.Contains("МВЛ тест", await client.GetStringAsync("/Home/Contact"));
        }

        [Fact]
        public async Task Controllers_AreUnsubscribedFromSettingsChangesAfterTheirRequest()
        {
            var client = await _site.Admin();
            // ChangeSiteSetting is a private static delegate; the length of its invocation list is
            // the number of attached handlers, or 0 when the field is null.
            var field = typeof(SYVIRO.SiteSettings).GetField("ChangeSiteSetting", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            int Subscribers() => (field.GetValue(null) as Delegate)?.GetInvocationList().Length ?? 0;
            var before = Subscribers();

            for (var i = 0; i < 10; i++)
            {
                await client.GetStringAsync("/User/GetCurrentUserInfo");
            }
            // Ten requests must not grow the list; if a controller subscribed on each request and
            // never unsubscribed, the count would rise by ten.
            Assert.True(Subscribers() <= before);
        }
    }
}
