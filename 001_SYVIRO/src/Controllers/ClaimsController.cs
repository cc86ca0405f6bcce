/*
 * Serves the claims page and its JSON endpoints: a paged, filtered and sorted claim grid, creating
 * and editing claims, file attachments, comments and status changes. Most write actions load the
 * claim through _db, check that the current user is its author or holds the Admin role, change the
 * entity, stamp DateChange in UTC and call SaveChanges. After saving, most of them pass a claim
 * with its status, category and user to SendEmail, which builds an HTML message for the configured
 * addresses plus the claim author. Each action catches its own exceptions and answers through
 * Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.EntityFrameworkCore;
using SYVIRO.Models;
using SYVIRO.Services;
using SYVIRO.Data.Utilities;
using GlobalLibrary;
using SYVIRO.Models.Enums;
using GlobalLibrary.Models;
using MvlHelper;

namespace SYVIRO.Controllers
{
    /// <summary>
    /// Controller for claims; _db, GetCurrentUser, Logger, Success and Error are inherited from
    /// BaseController and used by every action below.
    /// </summary>
    public class ClaimsController : BaseController
    {
        /// <summary>
        /// Read only by SendEmail to deliver the notification built there.
        /// </summary>
        private readonly IEmailSender _emailSender;

        /// <summary>
        /// Passes the shared services to BaseController and keeps the mail sender for
        /// notifications.
        /// </summary>
        public ClaimsController(MVLContext context,
                            IViewRenderService service,
                            IMemoryCache cache,
                            UserManager<ApplicationUser> userManager,
                            IEmailSender emailSender) : base(context, service, cache, userManager)
        {
            _emailSender = emailSender;
        }

        /// <summary>
        /// The claims page lives under the Logs views folder, so its full path is given instead of
        /// relying on the default view lookup.
        /// </summary>
        public IActionResult Index()
        {
            return View("~/Views/Logs/Claims.cshtml");
        }

        /// <summary>
        /// Renders the date-edit dialog with a null model and returns the markup as a JSON string
        /// for the client to insert.
        /// </summary>
        public ActionResult GetEditDatePartial()
        {
            try
            {
                string path = @"Shared/EditDialogs/_editClaimDatePartial";
                string content = RenderPartialViewToStringAcrossService(path, null);
                return Json(content);
            }
            catch (Exception e)
            { return Error(e); }
        }

        /// <summary>
        /// Path of the claim edit dialog, supplied to BaseController through this override.
        /// </summary>
        protected override string _partialViewPath
        {
            get { return "Shared/EditDialogs/_editClaimPartial"; }
        }

        /// <summary>
        /// Selects the action phrase SendEmail puts in the first line of a notification.
        /// </summary>
        protected enum EmailAction
        {
            eaOpen,
            eaChangeStatus,
            eaClose,
            eaDelete,
            eaEdit,
            eaAddComment
        }

        /// <summary>
        /// Answers grid requests: page is 1-based and rows is the page size, so page 2 with rows 20
        /// skips 20 claims and takes the next 20. Filtering, counting, sorting and paging all
        /// happen in memory after the claims are loaded.
        /// </summary>
        public ActionResult Load(string sidx, string sord, int page, int rows, string searchText, string searchCol)
        {
            try
            {
                int curPage = page, pageSize = rows;
                IEnumerable<Claim> list;
                // AsNoTracking because the rows are only read; AsEnumerable ends the database
                // query, so every claim with its category, status, user, Dc and attachments is
                // loaded, and the Where and OrderBy calls below run as LINQ to Objects, which lets
                // them call C# methods such as GetUserShortName.
                list = _db.Claims
                            .Include(c => c.ClaimCategory)
                            .Include(c => c.ClaimStatus)
                            .Include(c => c.User)
                            .Include(c => c.Dc)
                            .Include(c => c.Attachments)
                            .ThenInclude(a => a.ClaimAttachment)
                            .AsNoTracking()
                            .AsEnumerable();
                //фильтр
                if (searchText.IsNotEmpty() && searchCol.IsNotEmpty())
                {
                    // Filtering happens only when both text and column are given; an unrecognised
                    // column leaves the list unfiltered. Text columns match case-insensitively by
                    // substring, while status and category need the whole Guid string to match, so
                    // the client must send the id, not the name.
                    switch (searchCol)
                    {
                        case "id":
                            // Matching on the Guid string means a fragment of an id is enough to
                            // find the claim.
                            list = list.Where(x => x.Id.ToString().ToUpper().Contains(searchText.ToUpper()));
                            break;
                        case "num":
                            list = list.Where(x => x.Num.ToString().Contains(searchText));
                            break;
                        case "title":
                            list = list.Where(x => x.Title.ToUpper().Contains(searchText.ToUpper()));
                            break;
                        case "status":
                            // Exact comparison: a status is chosen from a list of ids, not typed.
                            list = list.Where(x => x.ClaimStatusId.ToString().ToUpper() == searchText.ToUpper());
                            break;
                        case "category":
                            list = list.Where(x => x.ClaimCategoryId.ToString().ToUpper() == searchText.ToUpper());
                            break;
                        case "user":
                            list = list.Where(x => x.User.GetUserShortName().ToUpper().Contains(searchText.ToUpper()));
                            break;
                        case "dc":
                            list = list.Where(x => x.Dc.Name.ToUpper().Contains(searchText.ToUpper()));
                            break;
                    }
                }
                //сортировка
                int totalRecords = list.Count();
                // totalRecords above is counted after filtering and before paging. Any sord other
                // than DESC, in any letter case, sorts ascending, and an unrecognised sidx keeps
                // the filtered order.
                if (sord.ToUpper() == "DESC")
                {
                    switch (sidx)
                    {
                        case "num":
                            list = list.OrderByDescending(s => s.Num);
                            break;
                        case "status":
                            // Claims with the same status are ordered newest DateOpen first in
                            // both directions, since both branches use ThenByDescending.
                            list = list.OrderByDescending(s => s.ClaimStatus.Name).ThenByDescending(s => s.DateOpen);
                            break;
                        case "category":
                            list = list.OrderByDescending(s => s.ClaimCategory.Name);
                            break;
                        case "dateOpen":
                            list = list.OrderByDescending(s => s.DateOpen);
                            break;
                        case "dateClose":
                            list = list.OrderByDescending(s => s.DateClose);
                            break;
                        case "user":
                            list = list.OrderByDescending(s => s.User.GetUserShortName());
                            break;
                        case "dc":
                            list = list.OrderByDescending(s => s.Dc.Name);
                            break;
                        case "title":
                            list = list.OrderByDescending(s => s.Title);
                            break;
                    }
                }
                else
                {
                    switch (sidx)
                    {
                        case "num":
                            list = list.OrderBy(s => s.Num);
                            break;
                        case "status":
                            // Same secondary order as the descending branch: newest DateOpen first
                            // within each status.
                            list = list.OrderBy(s => s.ClaimStatus.Name).ThenByDescending(s => s.DateOpen);
                            break;
                        case "category":
                            list = list.OrderBy(s => s.ClaimCategory.Name);
                            break;
                        case "dateOpen":
                            list = list.OrderBy(s => s.DateOpen);
                            break;
                        case "dateClose":
                            list = list.OrderBy(s => s.DateClose);
                            break;
                        case "user":
                            list = list.OrderBy(s => s.User.GetUserShortName());
                            break;
                        case "dc":
                            list = list.OrderBy(s => s.Dc.Name);
                            break;
                        case "title":
                            list = list.OrderBy(s => s.Title);
                            break;
                    }
                }
                //страница
                decimal totalPages = Math.Ceiling(System.Convert.ToDecimal(totalRecords) / System.Convert.ToDecimal(pageSize));

                // totalPages is the ceiling of records over page size, e.g. 45 records at 20 rows
                // gives 3; with no records it would be 0, so it is raised to 1 and the grid shows
                // one empty page.
                if (totalPages == 0)
                    totalPages++;

                // Computed once from the current user's role list and reused for each row's write
                // flag.
                bool isAdmin = GetCurrentUser().Roles.Any(r => r.RoleId == GuideHelper.Roles.Admin);

                // Only the requested page is turned into a list before projecting. write tells the
                // client whether editing is offered: author or admin, and only while the claim is
                // not closed, the same rule UpdateClaim enforces. Dates are converted to local
                // time and formatted with ToRusDate; dateClose stays null for claims that have
                // none.
                var jsonData = list.Skip((curPage - 1) * pageSize).Take(pageSize).ToList()
                            .Select(x => new
                            {
                                Id = x.Id,
                                num = x.Num,
                                write = (x.UserId == GetCurrentUser().Id || isAdmin) && x.ClaimStatusId != ClaimStatus.ClaimStatusClosed,
                                dateOpen = x.DateOpen.ToLocalTime().ToRusDate(),
                                dateClose = x.DateClose.HasValue ? x.DateClose.Value.ToLocalTime().ToRusDate() : null,
                                cat = x.ClaimCategoryId,
                                catName = x.ClaimCategory.Name,
                                status = x.ClaimStatusId,
                                statusName = x.ClaimStatus.Name,
                                user = x.UserId,
                                userFio = x.User.GetUserShortName(),
                                userEmail = x.User.Email,
                                userEmailConfirm = x.User.EmailConfirmed,
                                userPhone = x.User.PhoneNumber,
                                userPhoneConfirm = x.User.PhoneNumberConfirmed,
                                dc = x.DcId,
                                dcName = x.Dc.Name,
                                title = x.Title,
                                content = x.Content,
                                attach = x.Attachments.Select(l => new
                                {
                                    id = l.ClaimAttachment.Id,
                                    name = l.ClaimAttachment.Name,
                                    type = l.ClaimAttachment.Type
                                }).ToList()
                            }
                        ).ToList();
                // Response envelope: page count, current page, filtered record count and the rows
                // of this page.
                var data = new
                {
                    total = totalPages,
                    curPage,
                    totalRecords,
                    rows = jsonData
                };

                return Json(data);
            }
            catch (Exception e)
            {
                // The exception is logged synchronously before the error response; Load is the
                // only action here that logs.
                Logger.AddLogAsync(e).GetAwaiter().GetResult();
                return Error(e);
            }
        }

        /// <summary>
        /// Saves the edit dialog. When obj.Id matches a claim, only category, title and content are
        /// copied from the posted object, so status, dates, author and Dc cannot be changed this
        /// way; otherwise obj itself is inserted as a new claim.
        /// </summary>
        public ActionResult UpdateClaim(Claim obj)
        {
            try
            {
                EmailAction eaAction;
                Claim claim = _db.Claims.FirstOrDefault(x => x.Id == obj.Id);
                if (claim != null)
                {
                    // Refused unless the user is the author or in the Admin role, and a closed
                    // claim is refused even for admins.
                    if ((!claim.UserId.Equals(GetCurrentUser().Id) && !User.IsInRole(ERoles.Admin.GetDescription())) || claim.ClaimStatusId == ClaimStatus.ClaimStatusClosed)
                        return Error("Вы не можете изменить данную заявку");
                    claim.ClaimCategoryId = obj.ClaimCategoryId;
                    claim.Title = obj.Title;
                    claim.Content = obj.Content;
                    claim.DateChange = DateTime.UtcNow;
                    eaAction = EmailAction.eaEdit;
                }
                else
                {
                    // A new claim always starts open with no close date, owned by the current user
                    // and their Dc, whatever the client posted for these fields.
                    obj.ClaimStatusId = ClaimStatus.ClaimStatusOpen;
                    obj.DateOpen = DateTime.Now;
                    obj.DateClose = null;
                    obj.UserId = GetCurrentUser().Id;
                    obj.DcId = GetCurrentUser().DcId;
                    obj.DateChange = DateTime.UtcNow;
                    _db.Claims.Add(obj);
                    eaAction = EmailAction.eaOpen;
                }
                // One save covers both paths; afterwards obj.Id identifies the saved claim for the
                // reload and for Success.
                _db.SaveChanges();

                // Reloaded with status, category and user because SendEmail reads User without a
                // fallback, while status and category are only looked up again when missing.
                var claimForEmail = _db.Claims
                            .Include(x => x.ClaimStatus)
                            .Include(x => x.ClaimCategory)
                            .Include(x => x.User)
                            .FirstOrDefault(x => x.Id == obj.Id);
                if (claimForEmail != null)
                    SendEmail(claimForEmail, eaAction);

                return Success(obj.Id);
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Deletes a claim for its author or an admin; unlike editing, a closed claim can be
        /// deleted. An id that matches no claim still returns Success.
        /// </summary>
        public ActionResult DeleteClaim(Guid id)
        {
            try
            {
                Claim claim = _db.Claims.FirstOrDefault(x => x.Id == id);
                if (claim != null)
                {
                    if (!claim.UserId.Equals(GetCurrentUser().Id) && !User.IsInRole(ERoles.Admin.GetDescription()))
                        return Error("Вы не можете удалить данную заявку");
                    // An untracked copy is read before Remove so the notification can still show
                    // number, status, category and author after the row is gone.
                    var claimForEmail = _db.Claims
                                .Include(x => x.ClaimStatus)
                                .Include(x => x.ClaimCategory)
                                .Include(x => x.User)
                                .AsNoTracking()
                                .FirstOrDefault(x => x.Id == id);
                    _db.Claims.Remove(claim);
                    _db.SaveChanges();
                    if (claimForEmail != null)
                        SendEmail(claimForEmail, EmailAction.eaDelete);
                }
                return Success();
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        [HttpGet]
        public JsonResult IsApplyDelete(Guid id)
        {
            try
            {
                return Success();
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        [HttpGet]
        public JsonResult IsApplyEdit(Guid id)
        {
            try
            {
                return Success();
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Returns every status as id and name pairs, sorted by name after loading.
        /// </summary>
        [HttpGet]
        public ActionResult GetClaimStatuses()
        {
            try
            {
                var statuses = _db.ClaimStatuses.ToList();
                var items = new List<ListItem<Guid>>();
                foreach (ClaimStatus item in statuses)
                    items.Add(new ListItem<Guid>(item.Id, item.Name));
                return Success(items.OrderBy(x => x.Text));
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Same shape as GetClaimStatuses: all categories sorted by name.
        /// </summary>
        [HttpGet]
        public ActionResult GetClaimCategories()
        {
            try
            {
                var categories = _db.ClaimCategories.ToList();
                var items = new List<ListItem<Guid>>();
                foreach (var item in categories)
                    items.Add(new ListItem<Guid>(item.Id, item.Name));
                return Success(items.OrderBy(x => x.Text));
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Unlike GetClaimCategories, orders by SortOrder and projects inside the database query.
        /// </summary>
        [HttpGet]
        public JsonResult GetListCategories()
        {
            try
            {
                var list = _db.ClaimCategories
                            .OrderBy(x => x.SortOrder)
                            .AsNoTracking()
                            .Select(x => new ListItem<Guid>(x.Id, x.Name))
                            .ToList();
                return Success(list);
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Stores each uploaded file as bytes in a ClaimAttachment row and links it to the claim
        /// through a ClaimClaimAttachment row. SaveChanges runs once per file, so files saved
        /// before a failure stay saved. An unknown claimId saves nothing, and on failure the
        /// exception text is returned in message.
        /// </summary>
        public JsonResult UploadFile(Guid claimId, IList<IFormFile> files)
        {
            try
            {
                var claim = _db.Claims.FirstOrDefault(c => c.Id == claimId);
                if (claim != null)
                {
                    foreach (var formFile in files)
                    {
                        ClaimAttachment file = new ClaimAttachment();
                        file.Id = Guid.NewGuid();
                        // Path.GetFileName keeps only the last segment of the client file name,
                        // dropping any directory part sent with it.
                        file.Name = Path.GetFileName(formFile.FileName);
                        file.Type = formFile.ContentType;
                        // The whole file is buffered in memory before it is stored.
                        using (var stream = new MemoryStream())
                        {
                            formFile.CopyTo(stream);
                            file.Content = stream.ToArray();
                        }
                        _db.ClaimAttachments.Add(file);
                        var claimAttachment = new ClaimClaimAttachment();
                        claimAttachment.ClaimAttachmentId = file.Id;
                        claimAttachment.ClaimId = claimId;
                        _db.ClaimClaimAttachments.Add(claimAttachment);
                        // Touching DateChange on each file records the claim as changed by the
                        // upload.
                        claim.DateChange = DateTime.UtcNow;
                        _db.SaveChanges();
                    }
                    return Json(new { result = 0, message = string.Empty });
                }
                return Json(new { result = 0, message = "" });
            }
            catch (Exception ex)
            {
                return Json(new { result = 0, message = ex.Message });
            }
        }

        /// <summary>
        /// Returns the stored bytes with the saved content type, using the saved name as the
        /// download file name; an unknown id gives 404.
        /// </summary>
        [HttpGet]
        public IActionResult DownloadFile(Guid id)
        {
            try
            {
                var item = _db.ClaimAttachments.Where(a => a.Id == id).FirstOrDefault();
                if (item == null)
                    return NotFound();
                var memory = new MemoryStream(item.Content);
                return File(memory, item.Type, item.Name);
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Lists a claim's attachments through the link table, so only files linked to claimId
        /// appear; write follows the same author-or-admin and not-closed rule as Load.
        /// </summary>
        public JsonResult GetClaimAttachmentList(Guid claimId)
        {
            try
            {
                bool isAdmin = GetCurrentUser().Roles.Any(r => r.RoleId == GuideHelper.Roles.Admin);
                var list = _db.ClaimClaimAttachments
                        .Include(i => i.Claim)
                        .Where(c => c.ClaimId == claimId)
                        .Select(c => new
                        {
                            id = c.ClaimAttachment.Id,
                            name = c.ClaimAttachment.Name,
                            type = c.ClaimAttachment.Type,
                            write = (c.Claim.UserId == GetCurrentUser().Id || isAdmin) && c.Claim.ClaimStatusId != ClaimStatus.ClaimStatusClosed
                        })
                        .ToList();

                return Success(list);
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Deletion requires the author or an admin and a claim that is not closed, as editing
        /// does.
        /// </summary>
        public ActionResult DeleteAttachment(Guid claimId, Guid attachmentId)
        {
            try
            {
                var claim = _db.Claims.FirstOrDefault(c => c.Id == claimId);
                if (claim == null)
                    return Error("Заявка не найдена");
                if ((!claim.UserId.Equals(GetCurrentUser().Id) && !User.IsInRole(ERoles.Admin.GetDescription())) || claim.ClaimStatusId == ClaimStatus.ClaimStatusClosed)
                    return Error("Вы не можете удалить вложение данной заявки");

                var claimClaimAttachment = _db.ClaimClaimAttachments
                                            .Where(c => c.ClaimId == claimId && c.ClaimAttachmentId == attachmentId)
                                            .FirstOrDefault();
                // The link row and the attachment are removed together in one SaveChanges; if the
                // attachment row is missing the method returns before saving, so the link removal
                // is not saved either.
                if (claimClaimAttachment == null)
                    return Error("Вложение к заявке не найдено");
                _db.ClaimClaimAttachments.Remove(claimClaimAttachment);

                var claimAttachment = _db.ClaimAttachments.Where(a => a.Id == attachmentId).FirstOrDefault();
                if (claimAttachment == null)
                    return Error("Вложение не найдено");
                _db.ClaimAttachments.Remove(claimAttachment);
                claim.DateChange = DateTime.UtcNow;
                _db.SaveChanges();

                return Success("Вложение удалено");
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Comments come newest first; write is true only for the comment's own author, and admins
        /// get no extra rights here.
        /// </summary>
        public JsonResult GetClaimComments(Guid claimId)
        {
            try
            {
                var list = _db.ClaimCommentaries
                                .Where(c => c.ClaimId == claimId)
                                .OrderByDescending(c => c.Date)
                                .Select(c => new
                                {
                                    id = c.Id,
                                    date = c.Date,
                                    userId = c.UserId,
                                    user = c.User.GetUserShortName(),
                                    content = c.Content,
                                    write = c.UserId == GetCurrentUser().Id
                                })
                                .ToList();
                return Success(list);
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Adds or edits a comment. An obj.Id matching an existing comment edits it, but only for
        /// its author and only when it belongs to the claim named by obj.ClaimId; otherwise obj is
        /// inserted for the current user. Either way the claim's DateChange is touched and an
        /// eaAddComment notification carries obj.Content.
        /// </summary>
        public ActionResult UpdateClaimComment(ClaimCommentary obj)
        {
            try
            {
                // Loaded with status, category and user so SendEmail can use them without further
                // queries.
                Claim claim = _db.Claims
                                .Include(x => x.ClaimStatus)
                                .Include(x => x.ClaimCategory)
                                .Include(x => x.User)
                                .FirstOrDefault(x => x.Id == obj.ClaimId);
                if (claim == null)
                    return Error("Заявка не найдена");

                ClaimCommentary comment = _db.ClaimCommentaries.FirstOrDefault(x => x.Id == obj.Id);
                if (comment != null)
                {
                    if (comment.UserId != GetCurrentUser().Id || comment.ClaimId != claim.Id)
                        return Error("Вы не можете изменить данный комментарий");
                    // Comment dates are stored as local time, while DateChange uses UTC.
                    comment.Date = DateTime.Now.ToLocalTime();
                    comment.Content = obj.Content;
                }
                else
                {
                    obj.Date = DateTime.Now.ToLocalTime();
                    obj.UserId = GetCurrentUser().Id;
                    _db.ClaimCommentaries.Add(obj);
                }
                claim.DateChange = DateTime.UtcNow;
                _db.SaveChanges();

                SendEmail(claim, EmailAction.eaAddComment, obj.Content);

                return Success(obj.Id);
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Only the comment's author can delete it, and the comment must belong to claimId; the
        /// notification reuses eaAddComment with a fixed text saying the comment was deleted.
        /// </summary>
        public ActionResult DeleteClaimComment(Guid claimId, Guid commentId)
        {
            try
            {
                var claim = _db.Claims
                                .Include(x => x.ClaimStatus)
                                .Include(x => x.ClaimCategory)
                                .Include(x => x.User)
                                .FirstOrDefault(x => x.Id == claimId);
                if (claim == null)
                    return Error("Заявка не найдена");
                ClaimCommentary comment = _db.ClaimCommentaries.Where(x => x.Id == commentId).FirstOrDefault();
                if (comment == null)
                    return Error("Комментарий не найден");
                if (comment.UserId != GetCurrentUser().Id || comment.ClaimId != claim.Id)
                    return Error("Вы не можете удалить данный комментарий");
                _db.ClaimCommentaries.Remove(comment);
                claim.DateChange = DateTime.UtcNow;
                _db.SaveChanges();

                SendEmail(claim, EmailAction.eaAddComment, "Комментарий удален");

                return Success("Комментарий удален");
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Sets the status named by the keyword and adjusts the claim's dates to match. Author or
        /// admin may call it, also on a closed claim, which is how a closed claim can be reopened.
        /// date is used only for work, as the planned completion date.
        /// </summary>
        public ActionResult ChangeClaimStatus(Guid claimId, string status, DateTime? date)
        {
            try
            {
                // A date without a UTC kind is treated by ToUniversalTime as server-local time,
                // then compared and stored in UTC.
                if (date != null)
                    date = date.Value.ToUniversalTime();
                // Keywords are matched case-sensitively; anything other than open, work, done or
                // close leaves Guid.Empty and is rejected.
                Guid iStatus = Guid.Empty;
                if (status == "open")
                    iStatus = ClaimStatus.ClaimStatusOpen;
                if (status == "work")
                    iStatus = ClaimStatus.ClaimStatusWork;
                if (status == "done")
                    iStatus = ClaimStatus.ClaimStatusDone;
                if (status == "close")
                    iStatus = ClaimStatus.ClaimStatusClosed;
                if (iStatus == Guid.Empty)
                    return Error("Неизвестный статус: " + status);

                var claim = _db.Claims
                                .Include(x => x.User)
                                .Include(x => x.ClaimCategory)
                                .Include(x => x.ClaimStatus)
                                .Include(x => x.Commentaries)
                                .Where(x => x.Id == claimId)
                                .FirstOrDefault();
                if (claim == null)
                    return Error("Заявка не найдена");
                if (!claim.UserId.Equals(GetCurrentUser().Id) && !User.IsInRole(ERoles.Admin.GetDescription()))
                    return Error("Вы не можете менять статус данной заявки");

                // Nothing is saved or sent when the status is unchanged and no new date is given.
                // E.g. a work claim posted as work with a different date falls through and stores
                // the new DateClose.
                if ((claim.ClaimStatusId == iStatus) && (date == null || date == claim.DateClose))
                    return Success("Статус уже установлен");

                claim.ClaimStatusId = iStatus;
                // Open resets DateOpen to now and clears DateClose; work stores the given date,
                // which may be null, as DateClose; done and close both stamp DateClose with now.
                if (iStatus == ClaimStatus.ClaimStatusOpen)
                {
                    claim.DateOpen = DateTime.UtcNow;
                    claim.DateClose = null;
                }
                if (iStatus == ClaimStatus.ClaimStatusWork)
                {
                    claim.DateClose = date;
                }
                if (iStatus == ClaimStatus.ClaimStatusDone)
                {
                    claim.DateClose = DateTime.UtcNow;
                }
                if (iStatus == ClaimStatus.ClaimStatusClosed)
                {
                    claim.DateClose = DateTime.UtcNow;
                }
                claim.DateChange = DateTime.UtcNow;
                _db.SaveChanges();

                // The notification always uses eaChangeStatus, whatever the new status is.
                SendEmail(claim, EmailAction.eaChangeStatus);

                return Success("Статус изменён");
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Builds an HTML notification about ClaimEntry and sends it. Status and category names
        /// come from the loaded navigation properties, or else from the database; a missing row
        /// throws, and the calling action turns that into an error response after its changes are
        /// already saved. ClaimEntry.User must be loaded.
        /// </summary>
        protected void SendEmail(Claim ClaimEntry, EmailAction ClaimAction, string Comment = null)
        {
            #region текст сообщения
            string strStatus = "";
            string strCategory = "";

            if (ClaimEntry.ClaimStatus != null)
                strStatus = ClaimEntry.ClaimStatus.Name;
            else
            {
                var claimStatus = _db.ClaimStatuses.FirstOrDefault(x => x.Id == ClaimEntry.ClaimStatusId);
                if (claimStatus == null)
                    throw new Exception($"Ошибка получения статуса {ClaimEntry.ClaimStatusId}");

                strStatus = claimStatus.Name;
            }

            if (ClaimEntry.ClaimCategory != null)
                strCategory = ClaimEntry.ClaimCategory.Name;
            else
            {
                var claimCategory = _db.ClaimCategories.FirstOrDefault(x => x.Id == ClaimEntry.ClaimCategoryId);
                if (claimCategory == null)
                    throw new Exception($"Ошибка получения категории {ClaimEntry.ClaimCategoryId}");

                strCategory = claimCategory.Name;
            }

            // The message names the current user, who made the change, not the claim author; the
            // phrase after the name comes from ClaimAction.
            string msg = "<strong>Пользователь " + GetCurrentUser().GetUserShortName() + " ";
            switch (ClaimAction)
            {
                case EmailAction.eaAddComment:
                    msg = msg + "добавил комментарий к заявке";
                    break;
                case EmailAction.eaChangeStatus:
                    msg = msg + "сменил статус заявки";
                    break;
                case EmailAction.eaClose:
                    msg = msg + "закрыл заявку";
                    break;
                case EmailAction.eaDelete:
                    msg = msg + "удалил заявку";
                    break;
                case EmailAction.eaEdit:
                    msg = msg + "изменил заявку";
                    break;
                case EmailAction.eaOpen:
                    msg = msg + "открыл заявку";
                    break;
            }
            // The heading ends with the claim number, e.g. Num 17 gives №17.
            msg = msg + string.Format(" на доработку №{0}</strong><br><br>", ClaimEntry.Num);
            // Comment text is added only for eaAddComment, which also covers edited and deleted
            // comments.
            if (ClaimAction == EmailAction.eaAddComment)
                msg = msg + "<strong>Комментарий:</strong> " + Comment + "<br><br>";
            // A null DateClose is written by string.Format as an empty value, so the completion
            // date field stays blank for claims without one.
            msg = msg + string.Format("<strong>Статус:</strong> {0}<br><strong>Дата открытия:</strong> {1}<br><strong>Планируемая/фактическая дата завершения:</strong> {2}<br><strong>Категория:</strong> {3}<br>",
                strStatus,
                ClaimEntry.DateOpen.ToLocalTime(),
                ClaimEntry.DateClose?.ToLocalTime(),
                strCategory);
            msg = msg + "<strong>Тема:</strong> " + ClaimEntry.Title + "<br>";
            msg = msg + "<strong>Содержание:</strong> " + ClaimEntry.Content + "<br><br>";
            msg = msg + "Программный комплекс «Мониторинг высоковольтных линий»<br>Данное письмо было создано автоматически. Пожалуйста, не отвечайте на него.";
            #endregion

            //кому отправлять
            List<string> recipients = new List<string>(SiteSettings.Emails);
            // recipients is a new list copied from SiteSettings.Emails, so adding the author does
            // not change the setting. The author is added only when their address is not blank and
            // no configured address equals it, ignoring case and surrounding spaces, so the author
            // is not listed twice.
            if (ClaimEntry.User.Email.Trim().Length > 0)
            {
                if (!recipients.Any(x => x.Trim().ToLower() == ClaimEntry.User.Email.Trim().ToLower()))
                    recipients.Add(ClaimEntry.User.Email);
            }

            // The subject names the claim number, built the same way as the heading of the
            // message.
            string subject = String.Format("заявка на доработку №{0}", ClaimEntry.Num);
            _emailSender.SendEmailAsync(recipients.ToArray(), subject, msg);
        }
    }
}
