/*
 * Handles sign-in, sign-out and self-registration through ASP.NET Core Identity. The GET actions
 * render empty forms. The POST actions check ModelState, call UserManager or SignInManager, and on
 * failure return the same view with errors added to ModelState. Registration also reads the Dcs
 * table through the database context to fill the form's department list, so SetDcList runs before
 * each return of the Register view.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using SYVIRO.Models;

namespace SYVIRO.Controllers
{
    /// <summary>
    /// Вход, выход и регистрация пользователя
    /// </summary>
    public class AccountController : Controller
    {
        private readonly MVLContext _db;
        private readonly UserManager<ApplicationUser> _userManager;
        private readonly SignInManager<ApplicationUser> _signInManager;

        public AccountController(MVLContext context, UserManager<ApplicationUser> userManager, SignInManager<ApplicationUser> signInManager)
        {
            _db = context;
            _userManager = userManager;
            _signInManager = signInManager;
        }

        [HttpGet]
        [AllowAnonymous]
        public IActionResult Login(string returnUrl = null)
        {
            return View(new LoginModel { ReturnUrl = returnUrl });
        }

        [HttpPost]
        [AllowAnonymous]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Login(LoginModel model)
        {
            if (ModelState.IsValid)
            {
                // пользователь, заблокированный на странице пользователей, не входит
                if ((await _userManager.FindByNameAsync(model.UserName))?.LockoutEnabled == true)
                {
                    ModelState.AddModelError("", "Пользователь заблокирован");
                    return View(model);
                }
                // The arguments are isPersistent false, giving a session cookie, and
                // lockoutOnFailure false, so failed attempts here never push the account into
                // Identity lockout.
                var result = await _signInManager.PasswordSignInAsync(model.UserName, model.Password, false, false);
                if (result.Succeeded)
                {
                    // Url.IsLocalUrl is false for a null, empty or off-site ReturnUrl, so those
                    // fall back to "/". LocalRedirect throws on a non-local URL, so this check
                    // must come first.
                    return LocalRedirect(Url.IsLocalUrl(model.ReturnUrl) ? model.ReturnUrl : "/");
                }
                // IsLockedOut reflects Identity's own lockout end date, which is separate from the
                // flag checked above.
                ModelState.AddModelError("", result.IsLockedOut ? "Пользователь заблокирован" : "Неверный логин или пароль");
            }
            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Logout()
        {
            await _signInManager.SignOutAsync();
            return RedirectToAction("Login");
        }

        [HttpGet]
        [AllowAnonymous]
        public IActionResult Register()
        {
            SetDcList();
            return View(new RegisterModel());
        }

        [HttpPost]
        [AllowAnonymous]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Register(RegisterModel model)
        {
            if (ModelState.IsValid)
            {
                // DcId is nullable on the form model, and .Value is read only once
                // ModelState.IsValid has passed.
                var user = new ApplicationUser
                {
                    UserName = model.UserName,
                    Email = model.Email,
                    Name = model.Name,
                    LastName = model.LastName,
                    MiddleName = model.MiddleName,
                    DcId = model.DcId.Value
                };
                // CreateAsync hashes the password and runs Identity's user and password
                // validators; rule violations come back in result.Errors rather than as
                // exceptions.
                var result = await _userManager.CreateAsync(user, model.Password);
                if (result.Succeeded)
                {
                    await _signInManager.SignInAsync(user, false);
                    return LocalRedirect("/");
                }
                foreach (var error in result.Errors)
                {
                    // The duplicate-email error is matched by its code and replaced with a local
                    // message; every other error keeps Identity's own description.
                    ModelState.AddModelError("", error.Code == nameof(IdentityErrorDescriber.DuplicateEmail) ? "Такой адрес уже зарегистрирован" : error.Description);
                }
            }
            // ViewBag does not survive between requests, so the department list is rebuilt before
            // the form is shown again.
            SetDcList();
            return View(model);
        }

        private void SetDcList()
        {
            // ToList runs the query now; the SelectList uses Id as the option value and Name as
            // its text, sorted by name.
            ViewBag.Dcs = new SelectList(_db.Dcs.OrderBy(x => x.Name).ToList(), nameof(Dc.Id), nameof(Dc.Name));
        }
    }
}
