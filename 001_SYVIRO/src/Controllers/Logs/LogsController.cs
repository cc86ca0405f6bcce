/*
 * Backs the general log page: Index returns its view, GetEventLogType lists LogEventEnum values
 * for filtering, and LoadLogsRow pages through _db.Logs. LoadLogsRow filters on one column,
 * counts, sorts, takes one page and projects it in memory to display fields. It returns total
 * pages, the requested page, the record count and the rows. When it fails, the exception is first
 * written through Logger.AddLogAsync and then returned through Error.
 */
using DbCustomLogger;
using DbCustomLogger.Models;
using GlobalLibrary;
using GlobalLibrary.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYVIRO.Controllers
{
    public class LogsController : BaseController
    {
        public LogsController(SYVIRO.Models.MVLContext context, IServiceProvider service, IMemoryCache cache)
            : base(context, service, cache)
        {

        }

        public IActionResult Index()
        {
            return View("~/Views/Logs/Index.cshtml");
        }

        /// <summary>
        /// page is 1-based and rows is the page size; sidx and sord choose the sort, while
        /// searchCol and searchText set one filter, applied only when both are non-empty.
        /// </summary>
        public ActionResult LoadLogsRow(string sidx, string sord, int page,
           int rows, string searchText, string searchCol)
        {
            try
            {
                int pageIndex = page;
                int pageSize = rows;

                IQueryable<DbCustomLogger.Models.CustomLog> iQuery = _db.Logs.AsNoTracking();

                if (searchText.IsNotEmpty() && searchCol.IsNotEmpty())
                {
                    switch (searchCol)
                    {
                        case "controllerName":
                            {
                                iQuery = iQuery.Where(x => x.ControllerName.ToUpper().Contains(searchText.ToUpper()));
                            }
                            break;
                        case "messageLog":
                            {
                                iQuery = iQuery.Where(x => x.MessageLog.ToUpper().Contains(searchText.ToUpper()));
                            }
                            break;
                        case "eventLogType":
                            {
                                // "eventLogType" expects the numeric enum value, such as the value
                                // of an item from GetEventLogType.
                                var value = searchText.ToInt();
                                var val = (LogEventEnum)value;
                                iQuery = iQuery.Where(x => x.EventLogType == val);
                            }
                            break;
                        case "dateLog":
                            {
                                DateTime d;
                                // Text that does not parse as a date adds no filter. A parsed
                                // value d selects the 24 hours starting at d, with both ends
                                // converted by ToUniversalTime, matching how DateLog is turned
                                // back with ToLocalTime for display. A date without a time
                                // therefore covers that whole local day.
                                if (DateTime.TryParse(searchText, out d))
                                {
                                    iQuery = iQuery.Where(x => x.DateLog >= d.ToUniversalTime() && x.DateLog < d.AddDays(1).ToUniversalTime());
                                }
                            }
                            break;
                    }
                }

                // Counted after filtering and before paging, so records is the size of the
                // filtered set.
                int totalResult = iQuery.Count();

                //сортируем по выбранному столбцу
                if (sord.ToUpper() == "DESC")
                {
                    // The sort key for the event type is "eventLog", while its filter key is
                    // "eventLogType". An unlisted sidx leaves the query unordered, and any sord
                    // but DESC sorts ascending.
                    switch (sidx)
                    {
                        case "dateLog":
                            iQuery = iQuery.OrderByDescending(s => s.DateLog);
                            break;
                        case "eventLog":
                            iQuery = iQuery.OrderByDescending(s => s.EventLogType);
                            break;
                        case "controllerName":
                            iQuery = iQuery.OrderByDescending(s => s.ControllerName);
                            break;
                    }
                }
                else
                {
                    switch (sidx)
                    {
                        case "dateLog":
                            iQuery = iQuery.OrderBy(s => s.DateLog);
                            break;
                        case "eventLog":
                            iQuery = iQuery.OrderBy(s => s.EventLogType);
                            break;
                        case "controllerName":
                            iQuery = iQuery.OrderBy(s => s.ControllerName);
                            break;
                    }
                }

                // For example, 101 records at 25 rows give 4.04, which is rounded up to 5 pages;
                // an empty set is reported as one page.
                decimal totalPages = Math.Ceiling((decimal)totalResult / pageSize);

                if (totalPages == 0)
                    totalPages = 1;

                //вычисляем выборку данных по странице
                var rowsResult = iQuery
                    .Skip((pageIndex - 1) * pageSize)
                    .Take(pageSize)
                    .ToList()
                    .Select(x => new
                    {
                        x.ID,
                        dateLog = x.DateLog.ToLocalTime().ToRusDate(),
                        eventLog = x.EventLogType.ToInt(),
                        eventLogName = x.EventLogType.GetDescription(),
                        x.MessageLog,
                        x.ControllerName,
                        stack = x.ExceptionStackTrace
                    }).ToList();

                // The returned rows carry the event type both as its number (eventLog) and as its
                // description (eventLogName); they were projected after ToList, so these
                // conversions ran in memory.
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
                // GetAwaiter().GetResult() blocks until the log entry is written, so it is stored
                // before the error response is built.
                Logger.AddLogAsync(ex).GetAwaiter().GetResult();
                return Error(ex);
            }
        }

        [HttpGet]
        public ActionResult GetEventLogType()
        {
            try
            {
                // Items are ordered by Text, so the list is alphabetical by Text rather than in
                // enum order.
                var dict = EnumHelper.GetListParam<LogEventEnum>();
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



    }
}
