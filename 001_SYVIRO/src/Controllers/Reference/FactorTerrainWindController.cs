/*
 * Serves correction-factor-by-wind rows as paged grid JSON and checks whether a height is already
 * taken. The two loaders share a pattern: build a query, filter by one search column, sort by one
 * column, count, then skip and take a page. The second loader narrows to one terrain type first
 * and returns a slim projection. The uniqueness check answers 409 on a clash and 200 otherwise,
 * choosing its scope from which ids the caller passes.
 */
namespace SYVIRO.Controllers
{
    using System;
    using System.Linq;

    using GlobalLibrary;

    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.Extensions.Caching.Memory;
    using Microsoft.Extensions.Logging;

    using SYVIRO.Data.Utilities;
    using SYVIRO.Models;

    public class FactorTerrainWindController : BaseUpdateController<CorrectionFactorWind>
    {
        protected override string _partialViewPath => "Shared/EditDialogs/_editTerrainFactorPartial";
        protected override string _viewPath => "~/Views/Reference/TypeTerrainWind.cshtml";

        public FactorTerrainWindController(MVLContext context, IViewRenderService service, IMemoryCache cache) : base(context, service, cache)
        {
        }
    
        /// <summary>
        /// Unlike the ground controller, the query stays IQueryable here, so the filter, sort,
        /// count and page are composed into the database query.
        /// </summary>
        public override ActionResult LoadRows(string sidx, string sord, int page, int rows, string searchText, bool isShowDeleted, string searchCol = null)
        {
            try
            {
                var items = _db.CorrectionFactorWinds
                               .Include(x => x.TypeTerrainForWind)
                               .AsNoTracking();
                if (searchCol.IsNotEmpty() && searchText.IsNotEmpty())
                {
                    switch (searchCol)
                    {
                        case "height":
                            // The number is turned into text by concatenation and matched as a
                            // substring of the lowered search text; a search of "5" keeps heights
                            // such as 5, 15 and 50.
                            items = items.Where(x => (x.Height + "").Contains(searchText.ToLower()));
                            break;
                        case "factor":
                            items = items.Where(x => (x.Factor + "").Contains(searchText.ToLower()));
                            break;
                        case "terrain":
                            items = items.Where(x => x.TypeTerrainForWind.Name.ToLower().Contains(searchText.ToLower()));
                            break;
                    }
                }

                // Any sord other than "asc" sorts descending, and an unknown sidx keeps the
                // query's unsorted order.
                if (sord.ToLower() == "asc")
                {
                    switch (sidx)
                    {
                        case "height":
                            items = items.OrderBy(x => x.Height);
                            break;
                        case "factor":
                            items = items.OrderBy(x => x.Factor);
                            break;
                        case "terrain":
                            // Terrain sorts by its SortNumber rather than by its name.
                            items = items.OrderBy(x => x.TypeTerrainForWind.SortNumber);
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
                        case "factor":
                            items = items.OrderByDescending(x => x.Factor);
                            break;
                        case "terrain":
                            items = items.OrderByDescending(x => x.TypeTerrainForWind.SortNumber);
                            break;
                    }
                }

                // The total is taken before paging so the grid can compute its page count from all
                // matches.
                var totalRows = items.Count();
                // Rows go out as whole entities with their included terrain, not as a projection;
                // page 2 with 10 rows skips 10.
                items = items.Skip(rows*(page - 1))
                             .Take(rows);
                return Json(new
                {
                    rows = items,
                    records = totalRows,
                    total = Math.Ceiling((decimal)totalRows/rows),
                    page
                });
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Loads only the factors of one wind terrain type, identified by searchType; the same
        /// search and sort keys as LoadRows still apply within that type.
        /// </summary>
        public ActionResult LoadFactorRows(string sidx, string sord, int page, int rows, string searchText, Guid searchType, string searchCol = null)
        {
            try
            {
                var items = _db.CorrectionFactorWinds
                               .Include(x => x.TypeTerrainForWind)
                               .AsNoTracking();

                // This filter is applied before any search, so every later step works only on rows
                // of the chosen terrain.
                items = items.Where(x => x.TypeTerrainForWindId == searchType);

                if (searchCol.IsNotEmpty() && searchText.IsNotEmpty())
                {
                    switch (searchCol)
                    {
                        case "height":
                            items = items.Where(x => (x.Height + "").Contains(searchText.ToLower()));
                            break;
                        case "factor":
                            items = items.Where(x => (x.Factor + "").Contains(searchText.ToLower()));
                            break;
                        case "terrain":
                            items = items.Where(x => x.TypeTerrainForWind.Name.ToLower().Contains(searchText.ToLower()));
                            break;
                    }
                }

                if (sord.ToLower() == "asc")
                {
                    switch (sidx)
                    {
                        case "height":
                            items = items.OrderBy(x => x.Height);
                            break;
                        case "factor":
                            items = items.OrderBy(x => x.Factor);
                            break;
                        case "terrain":
                            items = items.OrderBy(x => x.TypeTerrainForWind.SortNumber);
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
                        case "factor":
                            items = items.OrderByDescending(x => x.Factor);
                            break;
                        case "terrain":
                            items = items.OrderByDescending(x => x.TypeTerrainForWind.SortNumber);
                            break;
                    }

                }


                var totalRows = items.Count();
                // The projection returns the terrain id, not its name, since every row here shares
                // the terrain chosen by searchType.
                var result = items.Select(x => new
                             {
                                 height = x.Height,
                                 factor = x.Factor,
                                 id = x.Id,
                                 terrain = x.TypeTerrainForWindId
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

        /// <summary>
        /// Answers 409 when the height in nameObj already exists in the chosen scope and 200 when
        /// it is free; any exception, such as a null nameObj, yields 400.
        /// </summary>
        [HttpGet]
        public virtual ActionResult IsUniqueHeight(string nameObj, Guid? id, Guid? typeTerrainId)
        {
            try
            {
                // With neither id, the height must be unique across every terrain type.
                if (!id.HasValue
                   && !typeTerrainId.HasValue)
                {
                    if (_db.CorrectionFactorWinds
                           .Any(x => (x.Height + "").ToLower() == nameObj.ToLower()))
                    {
                        return StatusCode(409);
                    }
                    return Ok();
                }

                // With no record id but a terrain id, uniqueness is checked only within that
                // terrain, which fits a new row.
                if (!id.HasValue)
                {
                    if (typeTerrainId.HasValue)
                    {
                        if (_db.CorrectionFactorWinds
                               .Any(x => (x.Height + "").ToLower() == nameObj.ToLower()
                                         && x.TypeTerrainForWindId == typeTerrainId.Value))
                        {
                            return StatusCode(409);
                        }
                        return Ok();
                    }
                }

                // Reached only when id has a value: the record itself is excluded so that it can
                // keep its own height, and the check is limited to the terrain when one is given.
                if (_db.CorrectionFactorWinds
                       .Any(x => (x.Height + "").ToLower() == nameObj.ToLower() && (!typeTerrainId.HasValue || x.TypeTerrainForWindId == typeTerrainId) && x.Id != id.Value))
                    return StatusCode(409);
                return Ok();
            }
            catch (Exception)
            {
                return BadRequest();
            }
        }
    }
}
