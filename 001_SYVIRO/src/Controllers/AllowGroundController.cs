/*
 * Serves one page of rows from the allowable-ground-distance reference table as grid JSON, with
 * optional search and sorting, for a grid that sends its column keys. The request's search column
 * and text pick one filter, and the sort column and direction pick one ordering. The result is
 * then counted, flattened into plain fields and cut to the requested page. The view paths and the
 * constructor pass this controller's views and services to the generic base update controller.
 */
namespace SYVIRO.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using GlobalLibrary;

    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.Extensions.Caching.Memory;

    using SYVIRO.Data.Utilities;
    using SYVIRO.Models;

    public class AllowGroundController : BaseUpdateController<AllowableDistanceGround>
    {
        protected override string _partialViewPath => "Shared/EditDialogs/_editAllowGroundPartial";
        protected override string _viewPath => "~/Views/Reference/AllowGround.cshtml";

        public AllowGroundController(MVLContext context, IViewRenderService service, IMemoryCache cache) : base(context, service, cache)
        {
        }

        /// <summary>
        /// Any exception in the steps below is logged and turned into the Error result, so a bad
        /// parameter such as a null sord never escapes as an unhandled error.
        /// </summary>
        public override ActionResult LoadRows(string sidx, string sord, int page, int rows, string searchText, bool isShowDeleted, string searchCol = null)
        {
            try
            {
                // The query is held as IEnumerable, so every Where, OrderBy, Count and Skip below
                // runs in memory through LINQ to Objects on the loaded rows and their two included
                // relations, not in the database.
                IEnumerable<AllowableDistanceGround> items = _db.AllowableDistanceGrounds
                               .AsNoTracking()
                               .Include(x => x.TypeTerrain)
                               .Include(x => x.VoltageClass);
                // Only the three keys below filter; any other search column, or an empty column or
                // text, returns every row.
                if (searchCol.IsNotEmpty() && searchText.IsNotEmpty())
                {
                    switch (searchCol)
                    {
                        case "height":
                            // Height is matched as text, case-insensitively, so a search of "1"
                            // keeps heights such as 10 and 21.
                            items = items.Where(x => x.Height.ToString().ToLower().Contains(searchText.ToLower()));
                            break;
                        case "voltageClass":
                            // The voltage class name is numeric, so the text must parse as a float
                            // and match exactly; text that does not parse leaves the rows
                            // unfiltered.
                            float val = 0;
                            if(float.TryParse(searchText, out val))
                              items = items.Where(x => x.VoltageClass.Name == val);
                            break;
                        case "typeTerrain":
                            items = items.Where(x => x.TypeTerrain.Name.ToLower().Contains(searchText.ToLower()));
                            break;
                    }
                }

                // The direction is compared in lower case, and any value other than "asc" sorts
                // descending; an unknown sidx leaves the order unchanged.
                if (sord.ToLower() == "asc")
                {
                    switch (sidx)
                    {
                        case "height":
                            items = items.OrderBy(x => x.Height);
                            break;
                        case "voltageClass":
                            items = items.OrderBy(x => x.VoltageClass.Name);
                            break;
                        case "typeTerrain":
                            // Terrain sorts by its SortNumber rather than by the name shown in the
                            // grid.
                            items = items.OrderBy(x => x.TypeTerrain.SortNumber);
                            break;
                        case "supportLength":
                            items = items.OrderBy(x => x.SupportLength);
                            break;
                        case "spanLength":
                            items = items.OrderBy(x => x.SpanLength);
                            break;
                    }
                }
                else
                {
                    switch (sidx)
                    {
                        case "height":
                            items = items.OrderByDescending(x => x.Height);
                            break;
                        case "voltageClass":
                            items = items.OrderByDescending(x => x.VoltageClass.Name);
                            break;
                        case "typeTerrain":
                            items = items.OrderByDescending(x => x.TypeTerrain.SortNumber);
                            break;
                        case "supportLength":
                            items = items.OrderByDescending(x => x.SupportLength);
                            break;
                        case "spanLength":
                            items = items.OrderByDescending(x => x.SpanLength);
                            break;
                    }
                }

                // Counted after filtering and before paging, so records reports all matches, not
                // just this page.
                var totalRows = items.Count();
                // Related names are flattened next to their ids, and each enum is sent both as its
                // integer and as its description text.
                var result = items.Select(x => new
                              {
                                  id = x.Id,
                                  voltageClassId = x.VoltageClassId,
                                  voltageClass = x.VoltageClass.Name,
                                  typeTerrainId = x.TypeTerrainId,
                                  typeTerrain = x.TypeTerrain.Name,
                                  spanLength = x.SpanLength,
                                  supportLength = x.SupportLength,
                                  height = x.Height,
                                  currentNorming = (int)x.CurrentNorming,
                                  currentNormingName = x.CurrentNorming.GetDescription(),
                                  temperatureNorming =(int)x.TemperatureNorming,
                                  temperatureNormingName = x.TemperatureNorming.GetDescription()
                              })
                             .Skip(rows*(page - 1))
                             .Take(rows);
                return Json(new
                {
                    rows = result,
                    records = totalRows,
                    total = Math.Ceiling((decimal)totalRows/rows),
                    page
                });
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e);
                return Error(e);
            }
        }
    }
}
