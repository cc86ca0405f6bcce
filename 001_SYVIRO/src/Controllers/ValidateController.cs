/*
 * Provides lookup endpoints that answer JSON true when a user name, email or equipment-type name
 * is not yet taken, and false when it is. The same false is returned when the lookup throws, after
 * the exception is logged synchronously. All three accept GET and POST and can be called without
 * signing in.
 */
using System;
using System.Linq;
using SYVIRO.Guids;
using SYVIRO.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Caching.Memory;
using SYVIRO.Data.Utilities;
using Microsoft.EntityFrameworkCore;

namespace SYVIRO.Controllers
{
    public class ValidateController : BaseController
    {
        public ValidateController(MVLContext context, IServiceProvider service, IMemoryCache cache)
            : base(context, service, cache)
        {
        }

        public IActionResult Index()
        {
            return View();
        }

        [AcceptVerbs("Get", "Post")]
        [AllowAnonymous]
        public IActionResult UniqueLoginName(string username)
        {
            try
            {
                // Both sides are lower-cased, so "Admin" and "admin" count as the same login. The
                // check is true only when no user matches.
                return Json(_db.Users.FirstOrDefault(x => x.UserName.ToLower() == username.ToLower()) == null);
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e).GetAwaiter().GetResult();
                return Json(false);
            }
        }

        [AcceptVerbs("Get", "Post")]
        [AllowAnonymous]
        public IActionResult CheckEmail(string email)
        {
            try
            {
                // Unlike the login and equipment checks, email is compared without lower-casing.
                return Json(_db.Users.FirstOrDefault(x => x.Email == email) == null);
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e).GetAwaiter().GetResult();
                return Json(false);
            }
        }
        [AcceptVerbs("Get", "Post")]
        [AllowAnonymous]
        public IActionResult CheckNameTypeEquipment(string name)
        {
            try
            {
                // Equipment type names are matched case-insensitively by lowering both sides, the
                // same way as logins.
                return Json(_db.TypeTerminalEquipments.FirstOrDefault(x => x.Name.ToLower() == name.ToLower()) == null);
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e).GetAwaiter().GetResult();
                return Json(false);
            }
        }
    }
}
