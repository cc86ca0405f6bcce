/*
 * Drives the claims pages of the running site over HTTP as several users and the administrator. It
 * covers opening claims, attachments, comments, status changes, editing and deleting, and checks
 * that other users are refused. Each test opens its own claim through Claim under its own user
 * name, so the tests don't depend on each other's rows. Mail is checked by counting .eml files in
 * the fixture's mail folder before an action, then polling with MailsAfter for the new files.
 * Searches through /Claims/Load filter the title column by a fragment, which picks out the test's
 * claim among those left by other tests in the same database.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;
using static SYVIRO.Tests.SiteFixture;

namespace SYVIRO.Tests
{
    /// <summary>
    /// Joining the Database collection means xunit runs these tests one after another with the
    /// other collection members, after DatabaseFixture has recreated and migrated the schema.
    /// </summary>
    [Collection("Database")]
    public class ClaimsTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// Category id posted with every claim this class creates or edits.
        /// </summary>
        private const string Category = "3f0e6c0a-6b1e-4c47-9b8a-1c2d3e4f5a01";
        /// <summary>
        /// Shared fixture that hands out HTTP clients per user and names the folder where sent
        /// mails appear as files.
        /// </summary>
        private readonly SiteFixture _site;

        public ClaimsTests(SiteFixture site)
        {
            _site = site;
        }

        /// <summary>Письма, пришедшие в SMTP-заглушку после заданного числа писем</summary>
        private async Task<string[]> MailsAfter(int count, int expected)
        {
            // Polls 50 times with 100 ms pauses, about five seconds, because a mail file may
            // appear after the request returns. For example, count 3 and expected 1 waits until at
            // least four files exist.
            for (var i = 0; i < 50; i++)
            {
                // Names are sorted so that Skip(count) can drop the files that existed before,
                // which holds only if newer file names sort after older ones. A missing folder
                // counts as no mail.
                var files = Directory.Exists(_site.MailFolder) ? Directory.GetFiles(_site.MailFolder, "*.eml").OrderBy(x => x).ToArray() : new string[0];
                if (files.Length >= count + expected)
                {
                    // Returns every file past the first count, which can be more than expected if
                    // other mails arrived, so a caller's Assert.Single then fails on the extras.
                    return files.Skip(count).Select(File.ReadAllText).ToArray();
                }
                await Task.Delay(100);
            }
            // On timeout an empty array is returned rather than an exception, and the caller's
            // Assert.Single reports the missing mail.
            return new string[0];
        }

        /// <summary>
        /// Baseline for MailsAfter. It must be read before the request that sends the mail,
        /// otherwise that mail is counted among the old files.
        /// </summary>
        private int MailCount() => Directory.Exists(_site.MailFolder) ? Directory.GetFiles(_site.MailFolder, "*.eml").Length : 0;

        /// <summary>
        /// Posts a claim without an Id field, in the fixed category, and returns Id applied to the
        /// response. Later calls send that value back as claimId or Id.
        /// </summary>
        private static async Task<string> Claim(HttpClient client, string title) =>
            Id(await Post(client, "/Claims/UpdateClaim", ("ClaimCategoryId", Category), ("Title", title), ("Content", "Текст заявки")));

        [Fact]
        public async Task Claim_IsOpenedWithFilesAndTheRecipientsAreMailed()
        {
            var client = await _site.User("claimant1");
            // Counted before the claim is opened, because opening it is the action that mails
            // support and the claimant.
            var mails = MailCount();
            var id = await Claim(client, "Заявка с файлами");

            var mail = Assert.Single(await MailsAfter(mails, 1));
            Assert.Contains("support@localhost", mail);
            Assert.Contains("claimant1@localhost", mail);

            // A fixed seed gives the same 20000 bytes on every run, and binary content checks that
            // the download returns the file byte for byte.
            var content = new byte[20000];
            new Random(3).NextBytes(content);
            // The claim id and two files go in one multipart request, both files under the same
            // field name files, one binary and one plain text.
            var form = new MultipartFormDataContent { { new StringContent(id), "claimId" } };
            form.Add(new ByteArrayContent(content) { Headers = { ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream") } }, "files", "a.bin");
            form.Add(new StringContent("второй") { Headers = { ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("text/plain") } }, "files", "b.txt");
            await client.PostAsync("/Claims/UploadFile", form);

            var attachments = await client.GetStringAsync($"/Claims/GetClaimAttachmentList?claimId={id}");
            // Maps file name to attachment id by matching id and name pairs in the raw JSON. The
            // pattern needs id to come directly before name, so a different property order in the
            // response breaks the lookup.
            var files = Regex.Matches(attachments, "\"id\":\"([0-9a-f-]{36})\",\"name\":\"([^\"]+)\"").ToDictionary(x => x.Groups[2].Value, x => x.Groups[1].Value);
            Assert.Equal(content, await client.GetByteArrayAsync($"/Claims/DownloadFile?id={files["a.bin"]}"));
            // Deleting takes both the claim id and the attachment id.
            await Post(client, "/Claims/DeleteAttachment", ("claimId", id), ("attachmentId", files["b.txt"]));
            Assert.DoesNotContain("b.txt", await client.GetStringAsync($"/Claims/GetClaimAttachmentList?claimId={id}"));

            var admin = await _site.Admin();
            // The administrator finds the claimant's claim. The sidx, sord, page and rows fields
            // are the grid's sort and paging parameters, and searchCol with searchText filters by
            // title.
            Assert.Contains("Заявка с файлами", await Post(admin, "/Claims/Load", ("sidx", "num"), ("sord", "asc"), ("page", "1"), ("rows", "50"), ("searchCol", "title"), ("searchText", "файлами")));
        }

        [Fact]
        public async Task Comments_AreAddedEditedDeletedAndMailed()
        {
            var client = await _site.User("claimant2");
            var id = await Claim(client, "Заявка с комментариями");
            var admin = await _site.Admin();
            // Baseline taken after the claim is opened, so the mail about the new claim is not
            // counted as the comment mail.
            var mails = MailCount();

            // Posting without an Id adds a comment, and its mail goes to the claimant.
            var comment = Id(await Post(admin, "/Claims/UpdateClaimComment", ("ClaimId", id), ("Content", "Посмотрим")));
            Assert.Contains("claimant2@localhost", Assert.Single(await MailsAfter(mails, 1)));
            // The same action with the returned Id edits that comment instead of adding a second
            // one.
            await Post(admin, "/Claims/UpdateClaimComment", ("Id", comment), ("ClaimId", id), ("Content", "Посмотрим завтра"));
            Assert.Contains("Посмотрим завтра", await admin.GetStringAsync($"/Claims/GetClaimComments?claimId={id}"));

            await Post(admin, "/Claims/DeleteClaimComment", ("claimId", id), ("commentId", comment));
            // Checks that the comment id, not just its text, has gone from the list.
            Assert.DoesNotContain(comment, await admin.GetStringAsync($"/Claims/GetClaimComments?claimId={id}"));
        }

        [Fact]
        public async Task Status_IsChangedByTheAuthorOrTheAdministratorOnly()
        {
            var author = await _site.User("claimant3");
            var id = await Claim(author, "Заявка со статусами");

            // Another user's status change is refused. The refusal text comes back in the response
            // body, so the test checks content rather than the HTTP status.
            Assert.Contains("Вы не можете менять статус данной заявки", await Post(await _site.User("claimant4"), "/Claims/ChangeClaimStatus", ("claimId", id), ("status", "done")));

            var admin = await _site.Admin();
            // The status work is set together with a date. The next search expects that date as
            // dateClose immediately followed by cat, so the check depends on JSON property order.
            await Post(admin, "/Claims/ChangeClaimStatus", ("claimId", id), ("status", "work"), ("date", "20.12.2026"));
            Assert.Contains("\"dateClose\":\"20.12.2026\",\"cat\"", await Post(admin, "/Claims/Load", ("sidx", "num"), ("sord", "asc"), ("page", "1"), ("rows", "50"), ("searchCol", "title"), ("searchText", "статусами")));
            // The author may change the status of their own claim.
            Assert.Contains("Статус изменён", await Post(author, "/Claims/ChangeClaimStatus", ("claimId", id), ("status", "done")));
            await Post(admin, "/Claims/ChangeClaimStatus", ("claimId", id), ("status", "close"));
            // After close, Load shows the status by its display name.
            Assert.Contains("\"statusName\":\"Закрыта\"", await Post(admin, "/Claims/Load", ("sidx", "num"), ("sord", "asc"), ("page", "1"), ("rows", "50"), ("searchCol", "title"), ("searchText", "статусами")));
        }

        [Fact]
        public async Task Claim_IsEditedAndDeleted()
        {
            var client = await _site.User("claimant5");
            var id = await Claim(client, "Заявка для правки");
            // A fresh claim may be edited by its author.
            Assert.Contains("\"success\":true", await client.GetStringAsync($"/Claims/IsApplyEdit?id={id}"));

            // UpdateClaim with an Id edits the existing claim instead of creating one.
            await Post(client, "/Claims/UpdateClaim", ("Id", id), ("ClaimCategoryId", Category), ("Title", "Заявка после правки"), ("Content", "Новый текст"));
            Assert.Contains("Заявка после правки", await Post(client, "/Claims/Load", ("sidx", "num"), ("sord", "asc"), ("page", "1"), ("rows", "50"), ("searchCol", "title"), ("searchText", "после правки")));

            Assert.Contains("\"success\":true", await client.GetStringAsync($"/Claims/IsApplyDelete?id={id}"));
            await Post(client, "/Claims/DeleteClaim", ("id", id));
            // After deletion the claim id no longer appears in the author's search.
            Assert.DoesNotContain(id, await Post(client, "/Claims/Load", ("sidx", "num"), ("sord", "asc"), ("page", "1"), ("rows", "50"), ("searchCol", "title"), ("searchText", "правки")));
        }

        [Fact]
        public async Task Claim_IsNotEditedByAnotherUserNorWhenClosed()
        {
            var author = await _site.User("claimant6");
            var id = await Claim(author, "Заявка автора");

            // A second user is refused first. Then the administrator closes the claim, after which
            // even its author is refused, and the title stays as first saved.
            Assert.Contains("Вы не можете изменить данную заявку", await Post(await _site.User("claimant7"), "/Claims/UpdateClaim", ("Id", id), ("ClaimCategoryId", Category), ("Title", "Чужая правка"), ("Content", "x")));
            await Post(await _site.Admin(), "/Claims/ChangeClaimStatus", ("claimId", id), ("status", "close"));
            Assert.Contains("Вы не можете изменить данную заявку", await Post(author, "/Claims/UpdateClaim", ("Id", id), ("ClaimCategoryId", Category), ("Title", "Правка закрытой"), ("Content", "x")));
            Assert.Contains("\"title\":\"Заявка автора\"", await Post(author, "/Claims/Load", ("sidx", "num"), ("sord", "asc"), ("page", "1"), ("rows", "50"), ("searchCol", "title"), ("searchText", "автора")));
        }

        [Fact]
        public async Task Claim_IsNotDeletedByAnotherUser()
        {
            var id = await Claim(await _site.User("claimant8"), "Заявка не для удаления");

            // The refusal comes back as text, and the administrator's search still finds the id,
            // so nothing was removed.
            Assert.Contains("Вы не можете удалить данную заявку", await Post(await _site.User("claimant9"), "/Claims/DeleteClaim", ("id", id)));
            Assert.Contains(id, await Post(await _site.Admin(), "/Claims/Load", ("sidx", "num"), ("sord", "asc"), ("page", "1"), ("rows", "50"), ("searchCol", "title"), ("searchText", "не для удаления")));
        }

        [Fact]
        public async Task Attachment_IsNotDeletedByAnotherUser()
        {
            var author = await _site.User("claimant10");
            var id = await Claim(author, "Заявка с вложением");
            // One text file is sent under the files field, so the claim has exactly one
            // attachment.
            await author.PostAsync("/Claims/UploadFile", new MultipartFormDataContent { { new StringContent(id), "claimId" }, { new StringContent("файл"), "files", "c.txt" } });
            // Takes the first id in the list, which is the claim's only attachment.
            var file = Regex.Match(await author.GetStringAsync($"/Claims/GetClaimAttachmentList?claimId={id}"), "\"id\":\"([0-9a-f-]{36})\"").Groups[1].Value;

            // Deleting needs the claim id and the attachment id, and another user is refused.
            Assert.Contains("Вы не можете удалить вложение данной заявки", await Post(await _site.User("claimant11"), "/Claims/DeleteAttachment", ("claimId", id), ("attachmentId", file)));
            Assert.Contains("c.txt", await author.GetStringAsync($"/Claims/GetClaimAttachmentList?claimId={id}"));
        }

        [Fact]
        public async Task Comment_OfAnotherAuthorIsNotOverwritten()
        {
            var author = await _site.User("claimant12");
            var id = await Claim(author, "Заявка с чужим комментарием");
            // The author adds the comment. Another user then posts an update with its Id.
            var comment = Id(await Post(author, "/Claims/UpdateClaimComment", ("ClaimId", id), ("Content", "Комментарий автора")));

            Assert.Contains("Вы не можете изменить данный комментарий", await Post(await _site.User("claimant13"), "/Claims/UpdateClaimComment", ("Id", comment), ("ClaimId", id), ("Content", "Переписано")));
            Assert.Contains("Комментарий автора", await author.GetStringAsync($"/Claims/GetClaimComments?claimId={id}"));
        }

        [Fact]
        public async Task Comment_OfAnotherAuthorIsNotDeleted()
        {
            var author = await _site.User("claimant14");
            var id = await Claim(author, "Заявка с комментарием автора");
            var comment = Id(await Post(author, "/Claims/UpdateClaimComment", ("ClaimId", id), ("Content", "Комментарий автора")));

            // A second user is refused deleting the author's comment, and the comment id stays in
            // the list.
            Assert.Contains("Вы не можете удалить данный комментарий", await Post(await _site.User("claimant15"), "/Claims/DeleteClaimComment", ("claimId", id), ("commentId", comment)));
            Assert.Contains(comment, await author.GetStringAsync($"/Claims/GetClaimComments?claimId={id}"));
        }
    }
}
