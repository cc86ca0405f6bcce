/*
 * Serves a paged, sortable grid of reference rows that carry a sort number, and keeps those
 * numbers a gap-free 1..n sequence when rows are saved. LoadRows reads rows without tracking, then
 * sorts, searches and pages them in memory and returns the page count, page, record count and rows
 * as JSON. EditRow inserts or updates a row, then ReOrderSortNum renumbers tracked and stored
 * active rows before one SaveChanges writes them all. IsCorrectSortNum lets a client check a
 * proposed number against the current maximum beforehand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using SYVIRO.Data.Utilities;
using SYVIRO.Models;
using SYVIRO.Models.Base;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using SYVIRO.Data;
using GlobalLibrary;

namespace SYVIRO.Controllers
{
    /// <summary>
    /// TEntity must provide Id, Name, IsDel and a nullable SortNumber through
    /// IReferenceWithSortNum.
    /// </summary>
    public abstract class BaseReferenceWithSortNumController<TEntity, TName> : BaseReferenceController<TEntity, TName>
        where TEntity : class, IReferenceWithSortNum<TName>
    {
        public BaseReferenceWithSortNumController(MVLContext context, IViewRenderService service, IMemoryCache cache) : base(context, service, cache)
        {
        }

        public override ActionResult LoadRows(string sidx, string sord, int page, int rows, string searchText, bool isShowDeleted, string searchCol = null)
        {
            try
            {
                // page becomes zero-based, so paginFirst is the number of pages to skip, and the
                // reply adds 1 back; for page 3 with 10 rows, 20 rows are skipped.
                var paginFirst = page = page - 1;
                var paginLast = rows;

                // Only rows whose IsDel equals isShowDeleted are read, so the grid shows either
                // deleted or active rows, never both.
                var result = _db.Set<TEntity>().AsNoTracking().Where(x => x.IsDel == isShowDeleted);


                // The projection turns IsDel into the text True or False, and ToList ends the
                // database query; all sorting, searching and paging below run in memory.
                var data = result.Select(x => new
                { id = x.Id, num = x.SortNumber, name = x.Name, isDel = x.IsDel + "" })   //TEntity_KEY Инициализация
                    .OrderBy(x => x.isDel).ToList();

                // An sidx other than num, name or isDel keeps the initial isDel order.
                if (sord.ToUpper() == "DESC")
                {
                    switch (sidx)
                    {
                        case "num":
                            data = data.OrderByDescending(s => s.num).ToList();                //TEntity_KEY 
                            break;
                        case "name":
                            data = data.OrderByDescending(s => s.name).ToList();              //TEntity_NameL
                            break;
                        case "isDel":
                            data = data.OrderByDescending(s => s.isDel).ToList();               //TEntity_IsDel
                            break;
                    }
                }

                else
                {
                    switch (sidx)
                    {
                        case "num":
                            data = data.OrderBy(s => s.num).ToList();                 //TEntity_KEY
                            break;
                        case "name":
                            data = data.OrderBy(s => s.name).ToList();             //TEntity_NameL
                            break;
                        case "isDel":
                            data = data.OrderBy(s => s.isDel).ToList();             //TEntity_IsDel
                            break;
                    }
                }


                // The name match ignores case, and a null name is treated as empty.
                if (searchText.IsNotEmpty())
                {
                    data = data.Where(x => (x.name + "").ToUpper().Contains(searchText.ToUpper())).ToList();
                }

                var totalRecord = data.Count();
                // Counting happens after the search filter: 23 matches with 10 rows give 23/10
                // rounded up to 3 pages, and no matches still report one page.
                var pageCount = Math.Ceiling((decimal)totalRecord / (decimal)paginLast);
                if (pageCount == 0)
                    pageCount++;
                data = data.Skip(paginFirst * paginLast).Take(paginLast).ToList();

                return Json(new { total = pageCount, page = page + 1, records = totalRecord, rows = data });
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }





        /// <summary>
        /// A new row is one whose Id is empty; it gets a fresh Guid and is added. Otherwise name,
        /// deletion flag and sort number are copied onto the tracked row with that Id.
        /// </summary>
        public override ActionResult EditRow(TEntity obj)
        {
            try
            {
                if (obj == null)
                {
                    return Error("");
                }
                if (obj.Id.IsEmpty())
                {
                    obj.Id = Guid.NewGuid();
                    _db.Set<TEntity>().Add(obj);
                }
                else
                {
                    var clubFrom = _db.Set<TEntity>().FirstOrDefault(x => x.Id == obj.Id);
                    if (clubFrom.IsNotNull())
                    {
                        clubFrom.IsDel = obj.IsDel;
                        clubFrom.Name = obj.Name;                //TEntity_NameL
                        clubFrom.SortNumber = obj.SortNumber;    //TEntity_KEY
                    }
                }
                // Renumbering runs before SaveChanges so the edited row and every shifted row are
                // written in the same save.
                ReOrderSortNum(obj);

                _db.SaveChanges();
                return Success(obj.Id);
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        /// <summary>
        /// Answers 409 for zero, negative, or more than one past the highest active sort number,
        /// else 200; any exception gives 400. With a maximum of 5, 6 passes and 7 fails; with no
        /// numbered active rows the maximum is null, the comparison is false and any positive
        /// number passes.
        /// </summary>
        [HttpGet]
        public virtual ActionResult IsCorrectSortNum(int sortNum)   //TEntity_KEY
        {
            try
            {
                if (sortNum < 0 || sortNum == 0)
                {
                    return StatusCode(409);
                }
                var max = _db.Set<TEntity>().Where(x => x.SortNumber.HasValue && !x.IsDel).Max(x => x.SortNumber);       //TEntity_KEY
                return sortNum > max + 1 ? StatusCode(409) : Ok();
            }
            catch (Exception)
            {
                return BadRequest();
            }

        }
        protected void ReOrderSortNum(TEntity volt)
        {
            // Tracked entities come first so pending changes, such as a row just added, marked
            // deleted or renumbered, are seen as they stand in memory.
            var orders = _db.Set<TEntity>().Local.Where(x => x.SortNumber.HasValue && !x.IsDel).ToList();
            // Rows already taken from the tracked set are excluded by Id, because the database
            // filter sees saved values and could count a row just marked deleted again.
            orders.AddRange(_db.Set<TEntity>().Where(x => x.SortNumber.HasValue && !x.IsDel && !orders.Select(o => o.Id).Contains(x.Id)));
            // Another row holding volt's number is pushed one higher, so after the stable sort
            // volt comes before it.
            foreach (var order in orders.OrderBy(x => x.SortNumber).Where(x => x.SortNumber == volt.SortNumber))
            {
                if (order.Id != volt.Id)
                {
                    order.SortNumber = volt.SortNumber + 1;
                }
            }

            orders = orders.OrderBy(x => x.SortNumber).ToList();

            // Example: A=1, B=2, C=3 and C is edited to 2; B moves to 3, the sort gives A, C, B,
            // and they become 1, 2, 3.
            for (int i = 0; i < orders.Count; i++)
            {
                var order = orders[i];
                if (order.SortNumber.HasValue && order.SortNumber != i + 1)
                {
                    order.SortNumber = i + 1;
                }
            }
        }
    }
}
