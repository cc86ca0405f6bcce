/*
 * Backs the calculation-log page: Index returns its view, two GET actions return enum values with
 * their texts for filter lists, and two grid actions page through calculation logs and through the
 * step logs of one calculation. Both grid actions follow the same path: optionally filter on one
 * column, count the filtered rows, sort by one column, take one page, then project that page in
 * memory into display strings. Their JSON carries total pages, the requested page, the record
 * count and the rows. Any exception is turned into a response by the base class's Error.
 */
using DbCustomLogger.Models;
using GlobalLibrary;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using SYVIRO.Calculate.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYVIRO.Controllers
{
    /// <summary>
    /// Reads logs through the _db context from BaseController with tracking turned off, since these
    /// actions only display data and never save it.
    /// </summary>
    public class LogsCalculateController : BaseController
    {
        public LogsCalculateController(SYVIRO.Models.MVLContext context, IServiceProvider service, IMemoryCache cache)
            : base(context, service, cache)
        {

        }

        public IActionResult Index()
        {
            return View("~/Views/Logs/Calculate.cshtml");
        }

        [HttpGet]
        public ActionResult GetActualTypeCalculate()
        {
            try
            {
                // Each dictionary entry becomes one list item with the key as its int value; the
                // list is ordered by Text, so items appear alphabetically rather than in enum
                // order.
                var dict = EnumHelper.GetListParam<ETypeLog>();
                var list = new List<GlobalLibrary.Models.ListItem<int>>();
                foreach (var key in dict.Keys)
                {
                    list.Add(new GlobalLibrary.Models.ListItem<int>(key, dict[key]));
                }


                return Success(list.OrderBy(x => x.Text));
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        [HttpGet]
        public ActionResult GetActualTypeResult()
        {
            try
            {
                // Same shape as GetActualTypeCalculate but over EResultCalculation, the values
                // that the "type" filter in LoadCalculateRows compares against Result.
                var dict = EnumHelper.GetListParam<EResultCalculation>();
                var list = new List<GlobalLibrary.Models.ListItem<int>>();
                foreach (var key in dict.Keys)
                {
                    list.Add(new GlobalLibrary.Models.ListItem<int>(key, dict[key]));
                }


                return Success(list.OrderBy(x => x.Text));
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        /// <summary>
        /// sidx and sord pick the sort column and direction, page is 1-based, and rows is the page
        /// size; searchCol names the single column that searchText filters.
        /// </summary>
        public ActionResult LoadCalculateRows(string sidx, string sord, int page, int rows, string searchText, string searchCol)
        {
            try
            {
                var pageIndex = page;
                var pageSize = rows;

                IQueryable<SYVIRO.Models.Models.LoggerCalculate.CalcApiLog> iQuery = _db.CalculateLogs.AsNoTracking();

                // Filtering needs both values; a searchCol not listed below leaves the query
                // unfiltered.
                if (searchText.IsNotEmpty() && searchCol.IsNotEmpty())
                {
                    switch (searchCol)
                    {
                        case "type":
                            {
                                // The "type" key filters on Result, not on a type column:
                                // searchText is read as the numeric enum value, such as one taken
                                // from GetActualTypeResult.
                                var value = searchText.ToInt();
                                var val = (EResultCalculation)value;
                                iQuery = iQuery.Where(x => x.Result == val);
                            }
                            break;
                        case "method":
                            {
                                // Both sides are upper-cased, so the substring match ignores case.
                                iQuery = iQuery.Where(x => x.Method.ToUpper().Contains(searchText.ToUpper()));
                            }
                            break;
                        case "userName":
                            {
                                iQuery = iQuery.Where(x => x.UserName.ToUpper().Contains(searchText.ToUpper()));
                            }
                            break;
                    }
                }

                // Counted after filtering but before sorting and paging, so records and the page
                // count describe the whole filtered set, not one page.
                int totalResult = iQuery.Count();

                //сортируем по выбранному столбцу
                if (sord.ToUpper() == "DESC")
                {
                    // Any sord other than DESC, in any letter case, sorts ascending; an sidx not
                    // listed leaves the query unordered before Skip and Take.
                    switch (sidx)
                    {
                        case "date":
                            iQuery = iQuery.OrderByDescending(s => s.CalculationTime);
                            break;
                        case "userName":
                            iQuery = iQuery.OrderByDescending(s => s.UserName);
                            break;
                        case "result":
                            iQuery = iQuery.OrderByDescending(s => s.Result);
                            break;
                        case "method":
                            iQuery = iQuery.OrderByDescending(s => s.Method);
                            break;
                        case "dc":
                            iQuery = iQuery.OrderByDescending(s => s.Dc);
                            break;
                    }
                }
                else
                {
                    switch (sidx)
                    {
                        case "date":
                            iQuery = iQuery.OrderBy(s => s.CalculationTime);
                            break;
                        case "userName":
                            iQuery = iQuery.OrderBy(s => s.UserName);
                            break;
                        case "result":
                            iQuery = iQuery.OrderBy(s => s.Result);
                            break;
                        case "method":
                            iQuery = iQuery.OrderBy(s => s.Method);
                            break;
                        case "dc":
                            iQuery = iQuery.OrderBy(s => s.Dc);
                            break;
                    }
                }

                // The decimal cast avoids integer division: 45 records at 20 rows give 2.25, which
                // is rounded up to 3 pages.
                decimal totalPages = Math.Ceiling((decimal)totalResult / pageSize);

                // An empty result still reports one page, so total is never 0 here. The following
                // Skip for page 3 at 20 rows skips 40 rows and takes rows 41 to 60. ToList runs
                // the query before Select, so ToLocalTime, ToString and GetDescription run in
                // memory rather than being translated to SQL.
                if (totalPages == 0)
                    totalPages = 1;

                //вычисляем выборку данных по странице
                var rowsResult = iQuery
                    .Skip((pageIndex - 1) * pageSize)
                    .Take(pageSize)
                    .ToList()
                    .Select(x => new
                    {
                        x.Id,
                        date = x.CalculationTime.ToLocalTime().ToString(),
                        x.Method,
                        x.Parametrs,
                        x.Message,
                        Result = x.Result.GetDescription(),
                        x.UserName,
                        x.Dc
                    }).ToList();

                // "pages" returns the requested page index, while "total" is the page count
                // computed above.
                return Json(new
                {
                    total = totalPages,
                    pages = pageIndex,
                    records = totalResult,
                    rows = rowsResult
                });
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        /// <summary>
        /// Lists the steps of the calculation whose Id equals updateToken, using the same filter,
        /// sort and paging flow as LoadCalculateRows.
        /// </summary>
        public ActionResult LoadStepCalculationRows(string sidx, string sord, Guid? updateToken, int page, int rows, string searchText, string searchCol)
        {
            try
            {
                // Without a token there is nothing to list, so an empty payload is returned before
                // any query runs; here total is 0, unlike the minimum of 1 used below.
                if (updateToken == null)
                {
                    return Json(new
                    {
                        total = 0,
                        pages = 0,
                        records = 0,
                        rows = new ImportLog[] { }
                    });
                }

                var pageIndex = page;
                var pageSize = rows;

                // The CalculationId condition is applied first, so searching, counting and paging
                // never reach steps of other calculations.
                IQueryable<SYVIRO.Models.Models.LoggerCalculate.CalcStepLog> iQuery = _db.CalculateStepLogs.Include(x => x.Calculation).AsNoTracking().Where(x => x.CalculationId == updateToken.Value);

                if (searchText.IsNotEmpty() && searchCol.IsNotEmpty())
                {
                    switch (searchCol)
                    {
                        case "type":
                            {
                                // Here "type" filters on the step's ETypeLog Type, the values
                                // returned by GetActualTypeCalculate, and not on a calculation
                                // result.
                                var value = searchText.ToInt();
                                var val = (ETypeLog)value;
                                iQuery = iQuery.Where(x => x.Type == val);
                            }
                            break;
                        case "method":
                            {
                                iQuery = iQuery.Where(x => x.Method.ToUpper().Contains(searchText.ToUpper()));
                            }
                            break;
                        case "className":
                            {
                                iQuery = iQuery.Where(x => x.ClassName.ToUpper().Contains(searchText.ToUpper()));
                            }
                            break;
                        case "message":
                            {
                                iQuery = iQuery.Where(x => x.Message.ToUpper().Contains(searchText.ToUpper()));
                            }
                            break;

                    }
                }

                // Counts this calculation's filtered steps, taken before paging.
                int totalResult = iQuery.Count();

                //сортируем по выбранному столбцу
                if (sord.ToUpper() == "DESC")
                {
                    // Sort keys differ from LoadCalculateRows: "type" and "className" are step
                    // columns, and "date" still means CalculationTime.
                    switch (sidx)
                    {
                        case "type":
                            iQuery = iQuery.OrderByDescending(s => s.Type);
                            break;
                        case "method":
                            iQuery = iQuery.OrderByDescending(s => s.Method);
                            break;
                        case "className":
                            iQuery = iQuery.OrderByDescending(s => s.ClassName);
                            break;
                        case "date":
                            iQuery = iQuery.OrderByDescending(s => s.CalculationTime);
                            break;

                    }
                }
                else
                {
                    switch (sidx)
                    {
                        case "type":
                            iQuery = iQuery.OrderBy(s => s.Type);
                            break;
                        case "method":
                            iQuery = iQuery.OrderBy(s => s.Method);
                            break;
                        case "className":
                            iQuery = iQuery.OrderBy(s => s.ClassName);
                            break;
                        case "date":
                            iQuery = iQuery.OrderBy(s => s.CalculationTime);
                            break;
                    }
                }

                decimal totalPages = Math.Ceiling((decimal)totalResult / pageSize);

                // Uses the same page arithmetic and in-memory projection as LoadCalculateRows; a
                // page past the last returns an empty rows list, while records keeps the full
                // count.
                if (totalPages == 0)
                    totalPages = 1;

                //вычисляем выборку данных по странице
                var rowsResult = iQuery
                    .Skip((pageIndex - 1) * pageSize)
                    .Take(pageSize)
                    .ToList()
                    .Select(x => new
                    {
                        x.Id,
                        date = x.CalculationTime.ToLocalTime().ToString(),
                        x.Method,
                        x.Parametrs,
                        x.ClassName,
                        x.Message,
                        Type = x.Type.GetDescription()
                    }).ToList();

                return Json(new
                {
                    total = totalPages,
                    pages = pageIndex,
                    records = totalResult,
                    rows = rowsResult
                });
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }


    }
}
