/*
 * Serves the home, contact and error pages to anonymous users and returns the span-chooser partial
 * as a JSON string. Its constructor also creates the application roles the first time it finds
 * none.
 */
using System;
using System.Linq;
using DbCustomLogger;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using SYVIRO.Controllers.RenderView;
using SYVIRO.Models;

namespace SYVIRO.Controllers
{
    public class HomeController : BaseController
	{
		private RoleManager<ApplicationRole> _roleManager;

		public HomeController(MVLContext context, IServiceProvider service, RoleManager<ApplicationRole> role, IMemoryCache cache, ILogger<HomeController> logger)
			:base(context,service,cache,logger)
		{
			_roleManager = role;
			// Runs on every construction of the controller, so every request counts roles. Admin,
			// Calculator and Estimator are created only when no role exists at all, each with a
			// new Guid and a Russian display name, waiting on each call.
			if (_roleManager.Roles.Count() == 0)
			{
				_roleManager.CreateAsync(new ApplicationRole { Id = Guid.NewGuid(), Name = "Admin",DisplayName = "Администратор" }).GetAwaiter().GetResult();
				_roleManager.CreateAsync(new ApplicationRole { Id = Guid.NewGuid(), Name = "Calculator" ,DisplayName = "Расчётчик"}).GetAwaiter().GetResult();
				_roleManager.CreateAsync(new ApplicationRole { Id = Guid.NewGuid(), Name = "Estimator", DisplayName = "Замерщик" }).GetAwaiter().GetResult();
			}
		}

		[ExceptionHandlerAttribute]
		[AllowAnonymous]
		public IActionResult Index()
		{
			 return View("Index");
		}

		[AllowAnonymous]
		public IActionResult Contact()
		{
			return View();
		}


		public ActionResult GetChooseSpanTree()
		{
			try
			{
				return Json(RenderPartialViewToString("_viewChooseSpan"));
			}
			catch (Exception ex)
			{
				// The log call is started but not awaited, and the error-dialog partial comes back
				// in the same JSON shape as the success path.
				_ = Logger.AddLogAsync(ex);
				return Json(RenderPartialViewToString(partialViewName: "_LayoutEditErrorDlg"));
			}
		}

		[AllowAnonymous]
		public IActionResult Error()
		{
			return View("Error");
		}
	}
}
