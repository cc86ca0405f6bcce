/*
 * Gives derived controllers grid listing, editing, soft deletion and a name-uniqueness check for
 * any reference entity with an Id, a Name and a deleted flag. Index renders the view the subclass
 * names. The other actions use the database context from BaseController and answer with JSON
 * results or status codes.
 */
#define RELEASEVERSION
#undef RELEASEVERSION

using GlobalLibrary;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using SYVIRO.Data.Utilities;
using SYVIRO.Models;
using SYVIRO.Models.Base;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace SYVIRO.Controllers
{
	public abstract class BaseReferenceController<TEntity, TName> : BaseController
		where TEntity : class, IReference<TName>
	{
		protected override string _partialViewPath => null;
		protected abstract string _viewPath { get; }
		public BaseReferenceController(MVLContext context, IViewRenderService service, IMemoryCache cache) : base(context, service, cache)
		{
		}

		public IActionResult Index()
		{
			return View(_viewPath);
		}

		public virtual ActionResult LoadRows(string sidx, string sord, int page, int rows, string searchText, bool isShowDeleted, string searchCol = null)
		{
			try
			{
				// The client's 1-based page is made 0-based for Skip and turned back with ++page
				// in the reply.
				page--;
				int rowsPerPage = rows;


				// All matching rows are loaded into memory, so the sorting, search and paging
				// below run on the list.
				var objs = _db.Set<TEntity>().AsNoTracking().Where(x => ((IDeleted)x).IsDel == isShowDeleted).Select(x => new { id = x.Id, name = x.Name, isDel = ((IDeleted)x).IsDel + "" }).OrderBy(x=>x.isDel).ToList();

				if (sord.ToUpper() == "DESC")
				{
					switch (sidx)
					{
						case "name":
							objs = objs.OrderByDescending(s => s.name).ToList();
							break;
						case "isDel":
							objs = objs.OrderByDescending(s => s.isDel).ToList();
							break;
					}
				}
				else
				{
					switch (sidx)
					{
						case "name":
							objs = objs.OrderBy(s => s.name).ToList();
							break;
						case "isDel":
							objs = objs.OrderBy(s => s.isDel).ToList();
							break;
					}
				}

				// Filtering comes before counting, so the totals reflect the search.
				if (searchText.IsNotEmpty())
					objs = objs.Where(x => (x.name?.ToString() ?? "").ToUpper().Contains(searchText.ToUpper())).ToList();

				int totalRecords = objs.Count();
				// For example, 25 records at 10 rows give 3 pages, and page 2 skips 10 rows and
				// takes 10. An empty result still reports one page, and a rows value of 0 throws
				// here and ends in Error.
				decimal totalPages = Math.Ceiling((decimal)totalRecords / (decimal)rowsPerPage);
				if (totalPages == 0)
					totalPages++;

				objs = objs
						.Skip(page * rowsPerPage)
						.Take(rowsPerPage)
						.ToList();

				return Json(new { total = totalPages, page = ++page, records = totalRecords, rows = objs });
			}
			catch (Exception ex)
			{
				return Error(ex);
			}
		}

		public virtual ActionResult RemoveRow(Guid id)
		{
			try
			{
				// An unknown id still returns Success, and a found row is only flagged deleted.
				var obj = _db.Set<TEntity>().FirstOrDefault(x => x.Id == id);
				if (obj.IsNotNull())
				{
					((IDeleted)obj).IsDel = true;
					_db.SaveChanges();
				}
				return Success();
			}
			catch (Exception ex)
			{
				return Error(ex);
			}
		}

		public virtual ActionResult EditRow(TEntity obj)
		{
			try
			{
				if (obj == null)
					return Error("");
				// An empty Id gets a fresh Guid and is inserted; otherwise only IsDel and Name are
				// copied onto the stored row.
				if(((IIdEntity<Guid>)obj).Id.IsEmpty())
				{
					((IIdEntity<Guid>)obj).Id = Guid.NewGuid();
					_db.Set<TEntity>().Add(obj);
				} else
				{
					var item = _db.Set<TEntity>().FirstOrDefault(x => x.Id == obj.Id);
					if (item.IsNotNull())
					{
						((IDeleted)item).IsDel = ((IDeleted)obj).IsDel;
						item.Name = obj.Name;
					}
				}
					
				_db.SaveChanges();
				return Success(obj.Id);
			}
			catch (Exception ex)
			{
				return Error(ex);
			}
		}

		[HttpGet]
		public virtual ActionResult IsUniqueName(string nameObj, Guid? id)
		{
			try
			{
				if (id == null || id == null)
				{
					// A case-insensitive name match answers 409.
					if (((DbSet<TEntity>)_db.Set<TEntity>()).Any(x => (x.Name + "").ToUpper() == nameObj.ToUpper()))
					{
						return StatusCode(409);
					}
				}
				else
				{
					// The row with the given id is excluded, so a record keeping its own name is
					// still unique.
					if (((DbSet<TEntity>)_db.Set<TEntity>()).Any(x => (x.Name + "").ToUpper() == nameObj.ToUpper() && x.Id != id))
					{
						return StatusCode(409);
					}
				}
				return Ok();
			}
			catch (Exception)
			{
				return BadRequest();
			}
		}
	}
}
