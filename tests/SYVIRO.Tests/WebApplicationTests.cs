/*
 * Hosts the whole site in memory through WebApplicationFactory, against the database from
 * DatabaseFixture and an SMTP stub that writes mail files to a temporary folder. It tests sign-in,
 * redirects, login-name validation and error mail. SiteFixture starts the stub before building the
 * factory, because the factory's Smtp:Port setting must name the stub's port. Admin and User sign
 * a client in through the real login form, and the static Post and Id helpers are shared with the
 * span tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using SmtpStub;
using Xunit;

namespace SYVIRO.Tests
{
    /// <summary>
    /// Сайт целиком на PostgreSQL, почта уходит в SMTP-заглушку
    /// </summary>
    public class SiteFixture : IDisposable
    {
        /// <summary>
        /// Cancelled in Dispose to stop the SMTP stub that the constructor starts.
        /// </summary>
        private readonly CancellationTokenSource _smtp = new CancellationTokenSource();

        public WebApplicationFactory<Program> Factory { get; }

        /// <summary>
        /// The folder name is new for each fixture, so the mail test counts only mail from this
        /// run.
        /// </summary>
        public string MailFolder { get; } = Path.Combine(Path.GetTempPath(), "syviro-mail-" + Guid.NewGuid().ToString("N"));

        public SiteFixture(DatabaseFixture database)
        {
            // Binding to port 0 lets the system pick a free loopback port; the listener is stopped
            // at once, and only the port number is kept for the stub.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            SmtpStubServer.Start(port, MailFolder, _smtp.Token);

            // Points the site at the test database, the stub's port and a support address that the
            // stub accepts.
            Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder => builder
                .UseSetting("ConnectionStrings:DefaultConnection", DatabaseFixture.ConnectionString)
                .UseSetting("Smtp:Port", port.ToString())
                .UseSetting("SiteSettings:Emails", "support@localhost"));
        }

        public HttpClient Client()
        {
            // Redirects are not followed, so tests can assert on 302 responses such as a
            // successful sign-in or an anonymous request sent to the login page.
            return Factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        }

        /// <summary>Вход через форму Account/Login</summary>
        public async Task<HttpResponseMessage> SignIn(HttpClient client, string userName, string password)
        {
            var form = await client.GetStringAsync("/Account/Login");
            // The antiforgery token is cut out of the login page, and the pattern expects the
            // attributes in the order name, type, value.
            var token = Regex.Match(form, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            return await client.PostAsync("/Account/Login", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["UserName"] = userName,
                ["Password"] = password,
                ["__RequestVerificationToken"] = token
            }));
        }

        /// <summary>Клиент, вошедший администратором</summary>
        public async Task<HttpClient> Admin()
        {
            var client = Client();
            await SignIn(client, "admin", "Admin-123");
            return client;
        }

        /// <summary>Клиент, вошедший пользователем без роли администратора</summary>
        public async Task<HttpClient> User(string userName, Guid? dcId = null)
        {
            // The user is created only if absent, so an existing user keeps its DC whatever dcId
            // is passed.
            using (var scope = Factory.Services.CreateScope())
            {
                var users = scope.ServiceProvider.GetRequiredService<UserManager<SYVIRO.Models.ApplicationUser>>();
                if (await users.FindByNameAsync(userName) == null)
                {
                    await users.CreateAsync(new SYVIRO.Models.ApplicationUser { UserName = userName, Email = userName + "@localhost", Name = userName, LastName = userName, DcId = dcId ?? MvlHelper.GuideHelper.Dc.IA }, "User-123");
                }
            }
            var client = Client();
            await SignIn(client, userName, "User-123");
            return client;
        }

        public static async Task<string> Post(HttpClient client, string url, params (string Key, string Value)[] form)
        {
            // Pairs are posted in the given order and duplicate keys are allowed. The body is
            // returned whatever the status code.
            var response = await client.PostAsync(url, new FormUrlEncodedContent(form.Select(x => new KeyValuePair<string, string>(x.Key, x.Value))));
            return await response.Content.ReadAsStringAsync();
        }

        public static string Id(string successJson)
        {
            // Takes the first 36-character lowercase GUID after "result"; if the reply has none,
            // the result is empty.
            return Regex.Match(successJson, "\"result\":\"([0-9a-f-]{36})\"").Groups[1].Value;
        }

        public void Dispose()
        {
            Factory.Dispose();
            _smtp.Cancel();
        }
    }

    [Collection("Database")]
    public class WebApplicationTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture _site;

        public WebApplicationTests(SiteFixture site)
        {
            _site = site;
        }

        [Fact]
        public async Task SignIn_AcceptsTheAdministratorAndRefusesAWrongPassword()
        {
            var client = _site.Client();

            // A wrong password returns 200 with the login page and its error text rather than a
            // redirect.
            var wrong = await _site.SignIn(client, "admin", "wrong-password");
            Assert.Equal(HttpStatusCode.OK, wrong.StatusCode);
            Assert.Contains("Неверный логин или пароль", await wrong.Content.ReadAsStringAsync());

            var good = await _site.SignIn(client, "admin", "Admin-123");
            Assert.Equal(HttpStatusCode.Redirect, good.StatusCode);
            // The same client now carries the sign-in cookie, so this protected call succeeds.
            var info = await client.GetStringAsync("/User/GetCurrentUserInfo");
            Assert.Contains("\"userName\":\"admin\"", info);
        }

        [Fact]
        public async Task AnonymousRequestToAProtectedAction_IsSentToSignIn()
        {
            var response = await _site.Client().GetAsync("/User/GetRolesList");

            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.StartsWith("/Account/Login", response.Headers.Location.PathAndQuery);
        }

        [Fact]
        public async Task UniqueLoginName_IsFalseForAnExistingLogin()
        {
            var client = _site.Client();

            // "ADMIN" in capitals is reported as taken, so the check ignores case against the
            // existing admin login.
            Assert.Equal("false", await client.GetStringAsync("/Validate/UniqueLoginName?username=ADMIN"));
            Assert.Equal("true", await client.GetStringAsync("/Validate/UniqueLoginName?username=nobody"));
        }

        [Fact]
        public async Task SendErrorMsg_ReachesTheSmtpStandIn()
        {
            var client = _site.Client();
            await _site.SignIn(client, "admin", "Admin-123");

            var response = await client.PostAsync("/User/SendErrorMsg", new FormUrlEncodedContent(new Dictionary<string, string> { ["msg"] = "Не считается пролёт" }));
            Assert.Contains("\"success\":true", await response.Content.ReadAsStringAsync());

            string[] mails = new string[0];
            // Polls every 100 ms, for up to 50 tries (about five seconds), until the stub has
            // written an .eml file; Assert.Single then needs exactly one.
            for (int i = 0; i < 50 && mails.Length == 0; i++)
            {
                await Task.Delay(100);
                mails = Directory.Exists(_site.MailFolder) ? Directory.GetFiles(_site.MailFolder, "*.eml") : mails;
            }
            var mail = File.ReadAllText(Assert.Single(mails));
            Assert.Contains("To: support@localhost", mail);
        }

        [Fact]
        public async Task SendErrorMsg_ToAMistypedRecipientIsNotReportedAsSent()
        {
            var client = await _site.Admin();
            // Replaces the support address with one that has no domain. The finally block restores
            // support@localhost, so later tests sharing this fixture still reach the stub.
            await SiteFixture.Post(client, "/SettingSite/SaveSettingSiteValue", ("data[Emails]", "support"));
            try
            {
                Assert.Contains("\"success\":false", await SiteFixture.Post(client, "/User/SendErrorMsg", ("msg", "Не считается пролёт")));
            }
            finally
            {
                await SiteFixture.Post(client, "/SettingSite/SaveSettingSiteValue", ("data[Emails]", "support@localhost"));
            }
        }
    }
}
