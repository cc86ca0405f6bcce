/*
 * Exposes three actions built on the shared database context and result helpers from
 * BaseController. One action reads the signed-in user's profile, one lists roles as id and
 * display-name pairs, and one emails a user's error report. Each action catches its own exceptions
 * and turns them into an Error result, so callers get an error response rather than an unhandled
 * failure. The email sender is injected here and is used only by the error-report action. The
 * profile and report actions both depend on the current user being found in the database.
 */
using System;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using SYVIRO.Models;
using SYVIRO.Guids;
using SYVIRO.Services;
using Microsoft.Extensions.Caching.Memory;
using SYVIRO.Data.Utilities;
using GlobalLibrary;
using GlobalLibrary.Models;

namespace SYVIRO.Controllers
{
    public class UserController : BaseController
    {
        /// <summary>
        /// Injected mail service, used only by SendErrorMsg.
        /// </summary>
        private readonly IEmailSender _emailSender;

        public UserController(
            MVLContext context,
            IViewRenderService service,
            IMemoryCache cache,
            IEmailSender emailSender) : base(context, service, cache)
        {
            _emailSender = emailSender;
        }

        public override ActionResult GetCurrentUserInfo()
        {
            try
            {
                var id = GetUserId(User);
                // Dc and Roles are eager-loaded because the response below reads Dc.Name and every
                // role's RoleId after the query has run. AsNoTracking is used because nothing is
                // saved.
                var result = _db.Users
                    .AsNoTracking()
                    .Include(x => x.Dc)
                    .Include(x => x.Roles)
                    .FirstOrDefault(x => x.Id == id);

                // When no user matches the id from the claims, the method falls through to an
                // error result instead of returning an empty object.
                if (result.IsNotNull())
                {
                    return Success(new
                    {
                        result.Id,
                        result.Email,
                        result.EmailConfirmed,
                        result.Name,
                        result.LastName,
                        result.MiddleName,
                        result.UserName,
                        result.DcId,
                        Dc = result.Dc.Name,
                        Roles = result.Roles.Select(x => x.RoleId)
                    });
                }
                return Error("Вы не вошли в систему");
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Each role becomes a ListItem of its Id and DisplayName. The Select stays a deferred
        /// query at this point; it only runs when the result is enumerated.
        /// </summary>
        [HttpGet]
        public ActionResult GetRolesList()
        {
            try
            {
                var roles = _db.Roles.Select(x => new ListItem<Guid>(x.Id, x.DisplayName));
                return Success(roles);
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        public ActionResult SendErrorMsg(string msg)
        {
            try
            {
                var user = GetCurrentUser();
                if (user == null)
                    return Error("Пользователь не найден");

                // User name, Dc name and message are HTML-encoded because the body mixes them with
                // </br> markup; encoding stops user text from being read as tags.
                string text =
                    $"Пользователь: {WebUtility.HtmlEncode(user.GetUserName())} </br>\n\t\t\t\t\t" +
                        $"Диспетчерский Центр: {WebUtility.HtmlEncode(user.Dc.Name)} </br>\n\t\t\t\t\t" +
                        $"Описание ошибки: {WebUtility.HtmlEncode(msg)}";
                // Sending is waited on synchronously, so a failed send lands in the catch below
                // and success is reported only after the send has completed.
                _emailSender.SendEmailAsync(SiteSettings.Emails, "Сообщение об ошибке в системе МВЛ", text).GetAwaiter().GetResult();
                return Success("Ваше сообщение отправлено! Спасибо за отзыв!");
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e);
                return Error(e);
            }
        }
    }
}
