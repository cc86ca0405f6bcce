/*
 * Serves an import-log page and two paged JSON feeds for a grid. One feed lists import history
 * records, and the other lists the log entries of a single import chosen by its update token.
 * History rows carry that UpdateToken, and LoadImportRows filters entries by the import holding
 * it. Both feeds follow the same steps: build a read-only query, count it, sort by a column from a
 * fixed set, work out the page count, take one page, turn enums and dates into display text, and
 * return JSON. Any exception goes to the base class's Error handler.
 */
using GlobalLibrary;
using DbCustomLogger.Models;
using SYVIRO.Models.Enums;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace SYVIRO.Controllers
{
    public class LogsImportController : BaseController
    {
        public LogsImportController(MVLContext context, IServiceProvider service, Microsoft.Extensions.Caching.Memory.IMemoryCache cache)
            : base(context, service, cache)
        {
        }

        public IActionResult Index()
        {
            return View("~/Views/Logs/Import.cshtml");
        }

        public ActionResult LoadHistoryRows(string sidx, string sord, int page, int rows, string searchText, string searchCol)
        {
            try
            {
                int pageIndex = page;
                int pageSize = rows;

                // AsNoTracking fits here because the records are only read and serialized, never
                // saved.
                var data = this._db.HistoryImports.AsNoTracking();

                // No filter is applied to history, so the count covers every import record.
                var totalCount = data.Count();

                // Any sord other than "DESC" in any letter case sorts ascending, and an sidx
                // outside the switch leaves the order unset.
                if (sord.ToUpper() == "DESC")
                {
                    switch (sidx)
                    {
                        case "date": data = data.OrderByDescending(s => s.ImportDate); break;
                        case "userName": data = data.OrderByDescending(s => s.UserName); break;
                        case "result": data = data.OrderByDescending(s => s.Result); break;
                    }
                }
                else
                {
                    switch (sidx)
                    {
                        case "date": data = data.OrderBy(s => s.ImportDate); break;
                        case "userName": data = data.OrderBy(s => s.UserName); break;
                        case "result": data = data.OrderBy(s => s.Result); break;
                    }
                }

                // For example, 45 records at 20 per page gives ceiling(2.25) = 3 pages; 0 records
                // gives 0, which is raised to 1 so the grid shows one empty page.
                decimal pageCount = Math.Ceiling((decimal)totalCount / pageSize);
                if (pageCount == 0) pageCount++;

                // Pages are 1-based, so page 2 with 20 rows skips 20. ToList fetches the page
                // first, so the date and description formatting runs in memory on those rows only.
                var rowsData = data.Skip((pageIndex - 1) * pageSize).Take(pageSize).ToList().Select(x => new
                {
                    //not in grid
                    x.UpdateToken,

                    // in grid
                    date = x.ImportDate.ToLocalTime().ToRusDate(),
                    type = x.Type.GetDescription(),
                    userName = x.UserName,
                    result = x.Result.GetDescription()
                }).ToList();
                // total carries the page count and records the row count.
                return Json(new { total = pageCount, page = pageIndex, records = totalCount, rows = rowsData });
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        public ActionResult LoadImportRows(string sidx, string sord, Guid? updateToken, int page, int rows, string searchText, string searchCol)
        {
            try
            {
                // With no token this returns zeros for every count, unlike the minimum of one page
                // used further down.
                if (updateToken == null)
                    return Json(new { total = 0, page = 0, records = 0, rows = new ImportLog[0] });

                int pageIndex = page;
                int pageSize = rows;

                // Include loads each entry's parent import, and Where keeps only the entries whose
                // parent has the given token.
                var data = this._db.ImportLogs
                .Include(x => x.Import)
                .AsNoTracking()
                .Where(x => x.Import.UpdateToken == updateToken.Value);

                // A filter applies only when both the text and the column are given; an unknown
                // column leaves the query unfiltered.
                if (searchText.IsNotEmpty() && searchCol.IsNotEmpty())
                {
                    switch (searchCol)
                    {
                        case "type":
                            {
                                // The text goes through ToInt(0) and is cast to the enum, so the
                                // search compares numeric enum values.
                                var type = (ETypeImport)searchText.ToInt(0);
                                data = data.Where(x => x.Type == type);
                                break;
                            }
                        case "result":
                            {
                                var result = (EResultImport)searchText.ToInt(0);
                                data = data.Where(x => x.Result == result);
                                break;
                            }
                        case "message":
                            {
                                // Both sides are upper-cased so the match ignores letter case.
                                data = data.Where(x => x.Message.ToUpper().Contains(searchText.ToUpper()));
                                break;
                            }
                    }
                }

                // Counting after filtering makes records and pages reflect the search.
                var totalCount = data.Count();

                // Type is the only sortable column here.
                if (sord.ToUpper() == "DESC")
                {
                    switch (sidx)
                    {
                        case "type": data = data.OrderByDescending(s => s.Type); break;
                    }
                }
                else
                {
                    switch (sidx)
                    {
                        case "type": data = data.OrderBy(s => s.Type); break;
                    }
                }

                decimal pageCount = Math.Ceiling((decimal)totalCount / pageSize);
                if (pageCount == 0) pageCount++;

                var rowsData = data.Skip((pageIndex - 1) * pageSize).Take(pageSize).ToList().Select(x => new
                {
                    //not in grid
                    x.Id,

                    // in grid
                    type = x.Type.GetDescription(),
                    result = x.Result.GetDescription(),
                    message = x.Message
                }).ToList();
                return Json(new { total = pageCount, page = pageIndex, records = totalCount, rows = rowsData });
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }
    }
}
