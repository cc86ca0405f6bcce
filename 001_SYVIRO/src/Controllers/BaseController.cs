/*
 * Shared base for the application's MVC controllers. Every constructor calls Init, which stores
 * the database context, cache and whichever optional services were supplied, assigns the context
 * to SiteComponents.DB, and fills ViewData with the site name and version. Init also subscribes
 * OnChange to the SiteSettings.ChangeSiteSetting event, so those ViewData entries are refreshed
 * when settings change, and Dispose unsubscribes it. Derived controllers use the Success and Error
 * helpers for uniform JSON replies, the two render helpers to turn views into strings, and the
 * user helpers, which read the signed-in user's id from claims and walk the Dc hierarchy to
 * collect organisation ids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.Mvc.ViewEngines;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Routing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Caching.Memory;

using SYVIRO;
using SYVIRO.Models;
using SYVIRO.Data.Utilities;
using SYVIRO.Data.Models;
using SYVIRO.Data.Extensions;
using MvlHelper;
using GlobalLibrary;

namespace SYVIRO.Controllers
{
    public class BaseController : Controller
    {
        /// <summary>
        /// These fields are set only in Init, and which ones are null depends on the constructor
        /// used. RenderPartialViewToString needs _serviceProvider and
        /// RenderPartialViewToStringAcrossService needs _viewRenderService, but each constructor
        /// supplies only one of the two.
        /// </summary>
        protected MVLContext _db;
        protected IMemoryCache _cache;
        protected IServiceProvider _serviceProvider;
        protected ILogger _logger;
        protected UserManager<ApplicationUser> _userManager;
        protected IHostingEnvironment _hostingEnvironment;
        protected IViewRenderService _viewRenderService;
        protected ApplicationUserProvider _userProvider;

        /// <summary>
        /// This stays null unless a derived controller overrides it; GetEditPartial renders
        /// whatever path it returns.
        /// </summary>
        protected virtual string _partialViewPath => null;

        /// <summary>
        /// Built lazily from the signed-in user and then reused for the life of this controller.
        /// When no user is found it returns null without caching anything, so the lookup runs again
        /// on the next access. It blocks on GetUserAsync and needs _userManager, which only the
        /// constructors taking a UserManager set.
        /// </summary>
        protected ApplicationUserProvider UserProvider
            {
            get
            {
                if (_userProvider.IsNull())
                {
                    var user = _userManager.GetUserAsync(HttpContext.User).Result;
                    if (user.IsNull())
                    {
                        return null;
                    }
                    _userProvider = new ApplicationUserProvider(user);
                }

                return _userProvider;
            }
        }

        public BaseController(MVLContext context, IServiceProvider service, IMemoryCache cache)
        {
            Init(context, service, cache);
        }

        public BaseController(MVLContext context, IViewRenderService service, IMemoryCache cache)
        {
            Init(context, null, cache, null, null, null, service);
        }

        public BaseController(MVLContext context, IViewRenderService service, IMemoryCache cache, UserManager<ApplicationUser> userManager)
        {
            Init(context, null, cache, null, null, userManager, service);
        }

        public BaseController(MVLContext context, IServiceProvider service, IMemoryCache cache, ILogger logger)
        {
            Init(context, service, cache, logger);
        }

        public BaseController(MVLContext context, IServiceProvider service, IMemoryCache cache, IHostingEnvironment hostingEnvironment)
        {
            Init(context, service, cache, null, hostingEnvironment);
        }

        public BaseController(MVLContext context, IServiceProvider service, IMemoryCache cache, IHostingEnvironment hostingEnvironment, UserManager<ApplicationUser> userManager)
        {
            Init(context, service, cache, null, hostingEnvironment, userManager);
        }

        public void Init(MVLContext context, IServiceProvider service, IMemoryCache cache, ILogger logger = null, IHostingEnvironment hostingEnv = null, UserManager<ApplicationUser> userManager = null, IViewRenderService renderService = null)
        {
            // Fields are assigned before GetViewData runs, and the settings event is wired last.
            _db = context;
            SiteComponents.DB = context;
            _serviceProvider = service;
            _logger = logger;
            _cache = cache;
            _userManager = userManager;
            _hostingEnvironment = hostingEnv;
            _viewRenderService = renderService;

            GetViewData();
            // Unsubscribing before subscribing keeps OnChange from being attached twice when Init
            // runs more than once on the same instance.
            SiteSettings.ChangeSiteSetting -= OnChange;
            SiteSettings.ChangeSiteSetting += OnChange;
        }

        void OnChange(object sender, EventArgs e)
        {
            GetViewData();
        }

        /// <summary>
        /// Detaches from the SiteSettings event so that a disposed controller is no longer
        /// referenced by it or called when settings change.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            SiteSettings.ChangeSiteSetting -= OnChange;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each key is either added or overwritten, so the same method serves the first fill in
        /// Init and every later refresh from OnChange.
        /// </summary>
        void GetViewData()
        {
            if (!ViewData.ContainsKey("SiteName"))
            {
                ViewData.Add("SiteName", SiteSettings.Name);
            }
            else
            {
                ViewData["SiteName"] = SiteSettings.Name;
            }
            if (!ViewData.ContainsKey("SiteVersion"))
            {
                ViewData.Add("SiteVersion", SiteSettings.Version);
            }
            else
            {
                ViewData["SiteVersion"] = SiteSettings.Version;
            }
        }

        /// <summary>
        /// When no view name is given, the action's display name is used. FindView searches
        /// relative to the current controller, and if that finds nothing, GetView is tried with
        /// viewName taken as a path. ViewData.Model is replaced by the given model. Rendering is
        /// waited on synchronously, and the text written to the StringWriter is returned.
        /// </summary>
        public string RenderPartialViewToString(string partialViewName, object model = null)
        {
            var viewName = partialViewName;
            if (string.IsNullOrEmpty(viewName))
                viewName = ControllerContext.ActionDescriptor.DisplayName;

            ViewData.Model = model;

            using (var sw = new StringWriter())
            {
                var viewEngine = _serviceProvider.GetService(typeof(ICompositeViewEngine)) as ICompositeViewEngine;
                var viewResult = viewEngine.FindView(ControllerContext, viewName, false);
                if (viewResult.View == null)
                {
                    viewResult = viewEngine.GetView("", viewName, false);
                }
                ViewContext viewContext = new ViewContext(
                    ControllerContext,
                    viewResult.View,
                    ViewData,
                    TempData,
                    sw,
                    new HtmlHelperOptions()
                );
                var t = viewResult.View.RenderAsync(viewContext);
                t.Wait();

                return sw.GetStringBuilder().ToString();
            }
        }

        public string RenderPartialViewToStringAcrossService(string viewName, object model = null)
        {
            // Blocks on the asynchronous render service; through GetResult, a failure surfaces as
            // the original exception rather than wrapped in an AggregateException.
            return _viewRenderService.RenderToStringAsync(viewName, model).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns the rendered edit dialog as a JSON string. _partialViewPath is passed through
        /// unchanged even when null, and any failure is returned through Error.
        /// </summary>
        public ActionResult GetEditPartial()
        {
            try
            {
                return Json(RenderPartialViewToStringAcrossService(_partialViewPath));
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        /// <summary>
        /// Every successful reply has the shape {success=true, result, additionalinfo}, with null
        /// for any argument that is not given.
        /// </summary>
        protected JsonResult Success(object result = null, object additionalinfo = null)
        {
            return Json(new
            {
                success = true,
                result = result,
                additionalinfo = additionalinfo
            });
        }

        /// <summary>
        /// All three Error overloads produce the same {success=false, message} shape; the Exception
        /// overload sends only ex.Message.
        /// </summary>
        protected JsonResult Error(string msg = "Произошла непредвиденная ошибка.")
        {
            return Json(new
            {
                success = false,
                message = msg,
            });
        }

        protected JsonResult Error(object msg)
        {
            return Json(new
            {
                success = false,
                message = msg,
            });
        }

        protected JsonResult Error(Exception ex)
        {
            return Json(new
            {
                success = false,
                message = ex.Message,
            });
        }

        /// <summary>
        /// Throws on a null principal. A missing or empty NameIdentifier claim gives Guid.Empty,
        /// while a value that is not a Guid makes the Guid constructor throw FormatException.
        /// </summary>
        protected Guid GetUserId(ClaimsPrincipal principal)
        {
            if (principal == null)
                throw new ArgumentNullException(nameof(principal));

            var value = principal.FindFirst(ClaimTypes.NameIdentifier)?.Value;
            if (string.IsNullOrEmpty(value))
                return Guid.Empty;

            return new Guid(value);
        }

        /// <summary>
        /// Возвращает список ИД организаций дочерних а также учитывает выбор только своей организации
        /// <para>Если ЦА то все организации.</para>
        /// </summary>
        protected IList<Guid> GetUserDcIds(bool isAll = false)
        {
            // With isAll false, the result is only the user's own Dc. With isAll true, a user
            // whose DcId equals GuideHelper.Dc.IA gets every Dc id, and any other user gets their
            // own Dc plus all of its descendants from GetAllChildDcs.
            var user = GetCurrentUser();
            // GetCurrentUser returns null both for an empty user id claim and when no matching
            // user row exists.
            if (user == null)
            {
                throw new ArgumentNullException("Не найден пользователь или он заблокирован");
            }

            IList<Guid> idss = null;

            if (isAll)
            {
                if (user.DcId == GuideHelper.Dc.IA)
                {
                    idss = _db.Dcs.AsNoTracking().Select(x => x.Id).ToList();
                }
                else
                {
                    idss = GetAllChildDcs(user.DcId);
                }

                return idss;
            }

            return new List<Guid> { user.DcId };
        }

        /// <summary>
        /// Получить всю цепочку дочерних организаций в т.ч. все дочерние услуги и далее дочерние услуги дочерних услуг и т.д.
        /// </summary>
        protected IList<Guid> GetAllChildDcs(Guid dcId, IList<Guid> ids = null)
        {
            if (ids == null) { ids = new List<Guid>(); } // Первый проход идет т.к. не задано значение для ids

            // Walks the tree depth-first: each call loads one Dc with its child ids, appends it to
            // the shared list and recurses into each child with that same list. For example, A
            // with children B and C, where B has child D, yields A, B, D, C.
            var dc = _db.Dcs
                      .AsNoTracking()
                      .Include(x => x.ChildDcs)
                      .Where(x => x.Id == dcId)
                    .Select(x =>
                     new
                     {
                         id = x.Id,
                         childDcs = x.ChildDcs.Select(c => c.Id)
                     })
                    .FirstOrDefault();

            // A Dc that is not found leaves the list unchanged, so an unknown root id produces an
            // empty list.
            if (dc.IsNull())
            {
                return ids;
            }
            ids.Add(dcId);

            if (dc.childDcs.Count() > 0)
            {
                foreach (var d in dc.childDcs) { ids = GetAllChildDcs(d, ids); }
            }
            return ids;
        }

        /// <summary>
        /// Takes the id from the request's claims and returns null for an empty id. Otherwise it
        /// loads the user untracked, with Dc and Roles included, so callers can read user.Dc.Name
        /// and the role ids.
        /// </summary>
        protected ApplicationUser GetCurrentUser()
        {
            var userID = User.GetUserId().ToGuid();
            if (userID.IsEmpty())
            {
                return null;
            }

            var user = _db.Users.AsNoTracking()
                 .Include(x => x.Dc)
                 .Include(x => x.Roles)
                 .FirstOrDefault(x => x.Id == userID);
            return user;
        }

        /// <summary>
        /// Role names are looked up in a list of all roles loaded in one query, so a role id with
        /// no match gets a null Name. Any exception is returned through Error as its message.
        /// </summary>
        public virtual ActionResult GetCurrentUserInfo()
        {
            try
            {
                var user = GetCurrentUser();
                var roles = _db.Roles.AsNoTracking().ToList();

                var result = new
                {
                    Id = user.Id,
                    UserShortName = user.GetUserShortName(),
                    UserLogin = user.UserName,
                    DcId = user.DcId,
                    DcName = user.Dc.Name,
                    UserRole = user.Roles.Select(s => new
                    {
                        RoleId = s.RoleId,
                        Name = roles.FirstOrDefault(x => x.Id == s.RoleId)?.Name,
                    }),
                };
                return Success(result);
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }
    }
}
