/*
 * Admin-only user management for a grid page: it serves the page, returns filtered, sorted and
 * paged user rows as JSON, and deletes, blocks, creates or edits users. Reads use the shared
 * context _db, and writes mix direct entity changes saved through _db.SaveChanges with UserManager
 * calls for creating, deleting, role changes and normalized names. Each action catches exceptions
 * and turns them into the base Error result, so failures go back to the client as a response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GlobalLibrary;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using SYVIRO.Data.Utilities;
using SYVIRO.Models;

namespace SYVIRO.Controllers
{
    /// <summary>
    /// The role restriction covers every action here, the JSON endpoints included.
    /// </summary>
    [Authorize(Roles = "Admin")]
    public sealed class SettingUserController : BaseController
    {
        protected override string _partialViewPath => "Shared/EditDialogs/Settings/_editSettingUserPartial";
        private string _viewPath => "~/Views/SettingSite/UserSite.cshtml";

        /// <summary>
        /// The dependencies go to the base class, which supplies the _db and _userManager used
        /// below.
        /// </summary>
        public SettingUserController(MVLContext context, IViewRenderService service, Microsoft.Extensions.Caching.Memory.IMemoryCache cache, UserManager<ApplicationUser> userManager) : base(context, service, cache, userManager)
        {
        }

        public IActionResult Index()
        {
            return View(_viewPath);
        }

        public ActionResult LoadRows(string sidx, string sord, int page, int rows, string searchText, bool isShowDeleted, string searchCol = null)
        {
            try
            {
                // AsEnumerable moves everything after it into memory. All users, with their Dc and
                // Roles, are loaded, then filtered, sorted, counted and paged on the client side.
                var items = _db.Users.AsNoTracking().Include(x => x.Dc).Include(x => x.Roles).AsEnumerable();


                // Filtering runs only when both the column and the text are given. An unrecognised
                // column leaves the list unfiltered.
                if (searchCol.IsNotEmpty() && searchText.IsNotEmpty())
                {
                    switch (searchCol)
                    {
                        case "login":
                            items = items.Where(x => x.UserName.ToLower().Contains(searchText.ToLower())).ToList();
                            break;
                        case "email":
                            items = items.Where(x => x.Email.ToLower().Contains(searchText.ToLower())).ToList();
                            break;
                        case "name":
                            // Name search splits the text on spaces and keeps a user only if a
                            // first, last or middle name equals one of the words, ignoring case. A
                            // search for two full words matches on either word, but a partial word
                            // matches nothing.
                            var cols = searchText.ToLower().Split(' ').Where(x => x.IsNotEmpty());
                            items = items.Where(x => cols.Contains(x.Name.ToLower()) || cols.Contains(x.LastName.ToLower()) || cols.Contains(x.MiddleName.ToLower())).ToList();
                            break;
                    }
                }


                // The sort direction is compared ignoring case, and any value other than "asc"
                // sorts descending. An unrecognised sidx keeps the order in which the users were
                // loaded.
                if (sord.ToLower() == "asc")
                    switch (sidx)
                    {
                        case "login":
                            items = items.OrderBy(x => x.UserName);
                            break;

                        case "email":
                            items = items.OrderBy(x => x.Email);
                            break;

                        case "name":
                            items = items.OrderBy(x => x.Name);
                            break;
                        case "lastName":
                            items = items.OrderBy(x => x.LastName);
                            break;
                        case "midleName":
                            items = items.OrderBy(x => x.MiddleName);
                            break;
                        case "dateCreate":
                            items = items.OrderBy(x => x.DateCreate);
                            break;
                        case "dcName":
                            items = items.OrderBy(x => x.Dc.Name);
                            break;
                        case "roleName":
                            // Sorts by the id of the first role. Users without a role give null,
                            // which OrderBy puts first.
                            items = items.OrderBy(x => x.Roles.FirstOrDefault()?.RoleId);
                            break;
                        case "isBlock":
                            // This is the flag that BlockUser sets, so it orders blocked users
                            // against unblocked ones.
                            items = items.OrderBy(x => x.LockoutEnabled);
                            break;
                    }
                else
                    switch (sidx)
                    {
                        case "login":
                            items = items.OrderByDescending(x => x.UserName);
                            break;
                        case "email":
                            items = items.OrderByDescending(x => x.Email);
                            break;
                        case "name":
                            items = items.OrderByDescending(x => x.Name);
                            break;
                        case "dcName":
                            items = items.OrderByDescending(x => x.Dc.Name);
                            break;
                        case "lastName":
                            items = items.OrderByDescending(x => x.LastName);
                            break;
                        case "midleName":
                            items = items.OrderByDescending(x => x.MiddleName);
                            break;
                        case "dateCreate":
                            items = items.OrderByDescending(x => x.DateCreate);
                            break;
                        case "isBlock":
                            items = items.OrderByDescending(x => x.LockoutEnabled);
                            break;
                    }
                // The count is taken after filtering but before paging, so it is the total number
                // of matching rows.
                var count = items.Count();

                // The projection, Skip and Take stay deferred and run when the JsonResult is
                // serialized. For example, page 3 with rows 20 skips 40 users and takes 20.
                var result = items.Select(x => new
                {
                    id = x.Id,
                    login = x.UserName,
                    email = x.Email,
                    dcId = x.DcId,
                    dcName = x.Dc.Name,
                    roleId = x.Roles.FirstOrDefault()?.RoleId,
                    isBlock = x.LockoutEnabled,
                    name = x.Name,
                    lastName = x.LastName,
                    middleName = x.MiddleName,
                    dateCreate = x.DateCreate.ToLocalTime().ToRusDate()
                }).Skip(rows * (page - 1)).Take(rows);

                // cnt is the page count: 45 matches at 20 rows per page gives Ceiling(2.25) = 3. A
                // rows value of zero throws in this division and ends in the catch block.
                return Json(new { result, count, cnt = Math.Ceiling((decimal)count / rows), page });
            }
            catch (Exception ex)
            {
                // Only this action logs the exception before it returns Error.
                Logger.AddLogAsync(ex);
                return Error(ex);
            }
        }

        public async Task<IActionResult> RemoveRow(Guid id)
        {
            try
            {
                // Success is returned whether or not the user was found and whether or not
                // IsApplyDelete allowed the deletion.
                var obj = _db.Users.FirstOrDefault(x => x.Id == id);
                if (obj.IsNotNull())
                {
                    if (obj.IsApplyDelete())
                    {
                        await _userManager.DeleteAsync(obj);
                    }
                }
                return Success();
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        public ActionResult BlockUser(Guid id, bool lockoutEnabled)
        {
            try
            {
                // The entity is tracked, so setting the flag and calling SaveChanges persists it.
                // An unknown id saves nothing and still returns Success.
                var model = _db.Users.FirstOrDefault(x => x.Id == id);
                if (model.IsNotNull())
                {
                    model.LockoutEnabled = lockoutEnabled;
                }
                _db.SaveChanges();
                return Success();

            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        /// <summary>
        /// An empty Id means create, otherwise update. The wanted role is the first entry in the
        /// posted Roles, resolved by its id.
        /// </summary>
        public async Task<IActionResult> EditRow(ApplicationUser obj, string password = null)
        {
            try
            {
                if (obj is null)
                {
                    return Error("");
                }
                var userRole = obj.Roles.FirstOrDefault();

                ApplicationRole role = null;
                if (userRole != null)
                {
                    role = _db.Roles.FirstOrDefault(x => x.Id == userRole.RoleId);
                }

                if (obj.Id.IsEmpty())
                {
                    obj.Id = Guid.NewGuid();
                    // Roles are cleared before CreateAsync so the posted role link isn't stored
                    // with the user. The role is attached afterwards, by name, through
                    // AddToRoleAsync.
                    obj.Roles.Clear();
                    var created = await _userManager.CreateAsync(obj, password);
                    if (!created.Succeeded)
                    {
                        // All Identity error descriptions are joined with spaces into a single
                        // message.
                        return Error(string.Join(" ", created.Errors.Select(x => x.Description)));
                    }
                    if (role.IsNotNull())
                    {
                        await _userManager.AddToRoleAsync(obj, role.Name);
                    }

                }
                else
                {
                    // The user is loaded with Roles and tracked, so its role link can be removed
                    // from the collection. oldRole is the first link it has now.
                    var model = _db.Users.Include(x => x.Roles).FirstOrDefault(x => x.Id == obj.Id);
                    var oldRole = model?.Roles.FirstOrDefault();
                    if (model.IsNotNull())
                    {
                        // Fields are copied and the normalized email and user name are recomputed
                        // only when IsChange reports a difference. Identity lookups use the
                        // normalized values, so they then follow the new ones.
                        if (model.IsChange(obj))
                        {
                            model.Update(obj);

                            await _userManager.UpdateNormalizedEmailAsync(model);
                            await _userManager.UpdateNormalizedUserNameAsync(model);
                        }

                        // The role changes only when a known role was posted and it differs from
                        // the current first role. Posting no role, or an id with no matching role,
                        // keeps the current one.
                        if (model.IsNotNull() && role.IsNotNull() && role.Id != oldRole?.RoleId)
                        {
                            if (oldRole.IsNotNull())
                            {
                                // RemoveFromRoleAsync takes a role name, so the old link's id is
                                // resolved to its role first.
                                var tmpRole = _db.Roles.FirstOrDefault(x => x.Id == oldRole.RoleId);
                                // иначе UserManager при сохранении пользователя вернёт старую роль
                                model.Roles.Remove(oldRole);
                                await _userManager.RemoveFromRoleAsync(model, tmpRole.Name);
                            }

                            if (role.IsNotNull() && model.IsNotNull())
                            {
                                await _userManager.AddToRoleAsync(model, role.Name);
                            }

                        }
                    }
                }



                // This runs on both paths. On update it persists the tracked model changes made
                // above.
                _db.SaveChanges();

                // The response carries the user's id, which is newly generated when a user was
                // created.
                return Success(obj.Id);
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }
    }
}
