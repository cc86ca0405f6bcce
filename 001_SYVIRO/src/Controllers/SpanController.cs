/*
 * Serves the span page of a power line and the JSON it uses: spans of a line loaded, sorted in
 * memory and flattened for a grid, plus add, edit and remove actions and several lookup lists.
 * Every action works through the shared _db context from BaseController. RemoveRow and EditRow
 * stage their change first, then call ReOrderSortNum, and only then call SaveChanges, so the
 * renumbering sees the pending add, edit or delete in the change tracker and one save writes it
 * all. Failures are caught per action and returned through Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYVIRO.Models;
using SYVIRO.Models.Enums;
using GlobalLibrary;
using GlobalLibrary.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Mvc;
using SYVIRO.Data.Utilities;
using Microsoft.Extensions.Caching.Memory;

namespace SYVIRO.Controllers
{
    /// <summary>
    /// пролеты
    /// </summary>
    public class SpanController : BaseController
    {
        public SpanController(MVLContext context, IViewRenderService service, IMemoryCache cache) : 
            base(context, service, cache) { }

        protected override string _partialViewPath => "Shared/EditDialogs/SpanPage/_editSpanPartial";

        #region Overrides of BaseController
        /// <summary>
        /// Вывод страницы пролетов
        /// </summary>
        /// <returns></returns>
        public IActionResult Index(Guid? id = null)
        {
            // The id argument is not used; both Index and Span return the same view, which then
            // fetches its data through the JSON actions below.
            return View("~/Views/Line/Span.cshtml");
        }
        
        /// <summary>
        /// Вывод старой страницы пролетов
        /// </summary>
        /// <returns></returns>
        public ActionResult Span()
        {
            return View("~/Views/Line/Span.cshtml");
        }

       /// <summary>
        /// Заполнение грида
       /// </summary>
        /// <param name="sidx"></param>
        /// <param name="sord"></param>
        /// <param name="lineId"></param>
        /// <returns></returns>
        public ActionResult LoadRows(string sidx, string sord, Guid lineId)
        {
            try
            {
                // The Include calls load the terrain, wire and barriers needed for the sort keys
                // and the projection below. AsEnumerable ends the database query after the LineId
                // filter, so every span of the line is loaded and sorting happens in memory.
                var query = _db.Spans.Where(x => x.LineId == lineId)
                                        .Include(x => x.TypeTerrain)
                                        .Include(x => x.TypeTerrainForWind)
                                        .Include(x => x.Barriers)
                                        .Include(x => x.Wire)
                                        .AsEnumerable();
                // Only "asc" in any letter case gives ascending order; any other value sorts
                // descending. A null sord throws here, and the catch returns it as an error.
                if (sord.ToLower() == "asc")
                {
                    // An sidx value with no matching case leaves the rows in the order they were
                    // loaded.
                    switch (sidx)
                    {
                        // ReSharper disable once StringLiteralTypo
                        case "height1SeaLevel":
                            query = query.OrderBy(x => x.Altitude1);
                            break;
                        // ReSharper disable once StringLiteralTypo
                        case "height2SeaLevel":
                            query = query.OrderBy(x => x.Altitude2);
                            break;
                        case "height1":
                            query = query.OrderBy(x => x.HeightSupport1);
                            break;
                        case "height2":
                            query = query.OrderBy(x => x.HeightSupport2);
                            break;
                        // ReSharper disable once StringLiteralTypo
                        case "geogWidth":
                            query = query.OrderBy(x => x.GeographicLatitude);
                            break;
                        case "typeEnvironment":
                            query = query.OrderBy(x => x.TypeTerrain.Name);
                            break;
                        case "markWire":
                            query = query.OrderBy(x => x.Wire.Name);
                            break;
                        case "number":
                            query = query.OrderBy(x => x.SortNumber);
                            break;
                        case "from":
                            query = query.OrderBy(x => x.NumberSupport1);
                            break;
                        case "to":
                            query = query.OrderBy(x => x.NumberSupport2);
                            break;
                        case "regionSteel":
                            query = query.OrderBy(x => x.IndexAreaIce);
                            break;
                        case "regionWind":
                            query = query.OrderBy(x => x.IndexAreaDownWind);
                            break;
                        case "countBarrier":
                            query = query.OrderBy(x => x.Barriers.Count()); ;
                            break;
                        case "temperatureNormingValue":
                            query = query.OrderBy(x => x.TemperatureNormingValue);
                            break;
                    }
                }
                else
                {
                    // Uses the same keys as the ascending branch, each with OrderByDescending.
                    switch (sidx)
                    {
                        case "height1SeaLevel":
                            query = query.OrderByDescending(x => x.Altitude1);
                            break;
                        case "height2SeaLevel":
                            query = query.OrderByDescending(x => x.Altitude2);
                            break;
                        case "height1":
                            query = query.OrderByDescending(x => x.HeightSupport1);
                            break;
                        case "height2":
                            query = query.OrderByDescending(x => x.HeightSupport2);
                            break;
                        // ReSharper disable once StringLiteralTypo
                        case "geogWidth":
                            query = query.OrderByDescending(x => x.GeographicLatitude);
                            break;
                        case "typeEnvironment":
                            query = query.OrderByDescending(x => x.TypeTerrain.Name);
                            break;
                        case "markWire":
                            query = query.OrderByDescending(x => x.Wire.Name);
                            break;
                        case "number":
                            query = query.OrderByDescending(x => x.SortNumber);
                            break;
                        case "from":
                            query = query.OrderByDescending(x => x.NumberSupport1);
                            break;
                        case "to":
                            query = query.OrderByDescending(x => x.NumberSupport2);
                            break;
                        case "regionSteel":
                            query = query.OrderByDescending(x => x.IndexAreaIce);
                            break;
                        case "regionWind":
                            query = query.OrderByDescending(x => x.IndexAreaDownWind);
                            break;
                        case "countBarrier":
                            query = query.OrderByDescending(x => x.Barriers.Count()); ;
                            break;
                        case "temperatureNormingValue":
                            query = query.OrderByDescending(x => x.TemperatureNormingValue);
                            break;
                    }
                }
                var list = query.ToList();
                // Enum region values are sent twice, as description text for display and as int
                // ids (IdRegionSteel, IdWindRegion). CountBarrier counts the barriers collection
                // loaded above.
                var dataRow = list.Select(x => new 
                {     
                   x.Id, 
                   x.SortNumber,
                   NumberSupport1 = x.NumberSupport1,
                   NumberSupport2  = x.NumberSupport2,
                   Phase = x.Phase,
                   MarkWire = x.Wire.Name,
                   WireId = x.WireId,
                   x.TypeTerrain.Name,
                   x.TypeTerrainId,
                   x.TypeTerrainForWindId,
                   x.LengthSpan,
                   x.HeightSupport1,
                   x.HeightSupport2,
                   x.Altitude1,
                   x.Altitude2,
                   x.GeographicLatitude,
                   x.OrientationSpan,
                   IndexAreaIce = x.IndexAreaIce.GetDescription(),
                   IndexAreaDownWind = x.IndexAreaDownWind.GetDescription(),
                   IdRegionSteel = x.IndexAreaIce.ToInt(),
                   IdWindRegion = x.IndexAreaDownWind.ToInt(),
                   CountBarrier = x.Barriers.Count,
                   x.CountWire,
                   x.TemperatureNormingValue
                });
                var jsonResult = Json(dataRow);
                return jsonResult;
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        /// <summary>
        /// Returns Success even when no span has this id or IsApplyDelete() refuses the delete; in
        /// both cases nothing changes.
        /// </summary>
        public virtual ActionResult RemoveRow(Guid id)
        {
            try
            {
                var model = _db.Spans.FirstOrDefault(x => x.Id == id);
                if (model.IsNotNull() && model.IsApplyDelete())
                {
                    // Remove marks the entity Deleted before renumbering, so ReOrderSortNum can
                    // drop it and close the gap. For example, with spans 1, 2 and 3, deleting 2
                    // renumbers 3 to 2.
                    _db.Spans.Remove(model);
                    ReOrderSortNum(model);
                    _db.SaveChanges();
                }
                return Success();
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        /// <summary>
        /// A Span with an empty Id is added as a new span; otherwise its values are copied onto the
        /// tracked span with the same Id. Both paths force TypeTerrainForWindId to the Plain
        /// constant, whatever the client sent.
        /// </summary>
        public virtual ActionResult EditRow(Span obj)
        {
            try
            {
                // A null body gets an error with an empty message.
                if (obj == null) { return Error(""); }
                if (obj.Id.IsEmpty())
                {
                    obj.Id = Guid.NewGuid();
                    obj.TypeTerrainForWindId = MvlHelper.GuideHelper.TypeTerrainWind.Pue7.Plain;
                    _db.Spans.Add(obj);
                }
                else
                {
                    obj.TypeTerrainForWindId = MvlHelper.GuideHelper.TypeTerrainWind.Pue7.Plain;
                    var model = _db.Spans.FirstOrDefault(x => x.Id == obj.Id);
                    if (model.IsNotNull())
                    {
                        model.Update(obj, false);
                    }
                    else
                    {
                        return Error("Не найден пролет для редактирования");
                    }
                }
                // Renumbering uses the LineId, SortNumber and Id of the posted object, so the
                // posted SortNumber decides where the span lands among its siblings.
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
        /// Builds a two-item breadcrumb for the line. One item is the line name under its own id;
        /// the other joins the names of the line's Dc entries whose ParentID is among
        /// GetUserDcIds(true), under Guid.Empty. Reverse puts the Dc names first.
        /// </summary>
        public ActionResult LoadHistoryLine(Guid lineId)
        {
            try
            {
                var retVal = new List<ListItem<Guid>>();
                var ids = GetUserDcIds(true);
                // AsNoTracking fits here because the line is only read, and Dcs with their Dc are
                // included so the name filter can reach ParentID.
                var line = _db.Lines.AsNoTracking()
                    .Include(x => x.Dcs)
                    .Include(x => x.Dcs).ThenInclude(x => x.Dc)
                    .FirstOrDefault(x => x.Id == lineId);
                if (line == null)
                {
                    // An unknown lineId gives an error instead of an empty list.
                    return Error("Такой линии не существует.");
                }
                var nameLine = line.GetNameLine();
                retVal.Add(new ListItem<Guid>(lineId, nameLine));
                var names = line.Dcs.Where(x => ids.Any(id => id == x.Dc.ParentID)).Select(x => x.Dc.Name);
                retVal.Add(new ListItem<Guid>(Guid.Empty, string.Join(",", names)));
                retVal.Reverse();
                return Success(retVal);
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        /// <summary>
        /// Заполнение справочника для районов по ветру
        /// </summary>
        public ActionResult GetActualWindRegion()
        {
            try
            {
                // Turns each EWindRegion enum entry's key and value from EnumHelper.GetListParam
                // into a ListItem<int> for a dropdown.
                return Success(EnumHelper.GetListParam<Calculate.Enums.EWindRegion>()
                    .Select(x => new ListItem<int>(x.Key, x.Value)));
            }
            catch (Exception ex)
            {
                // Unlike most actions here, the two region lookups also log the exception before
                // returning it.
                Logger.AddLogAsync(ex);
                return Error(ex);
            }
        }

        /// <summary>
        /// Заполнение справочника для районов по гололеду
        /// </summary>
        public ActionResult GetActualIceRegion()
        {
            try
            {
                // Same as the wind list, built from EIceRegion.
                return Success(EnumHelper.GetListParam<Calculate.Enums.EIceRegion>()
                    .Select(x => new ListItem<int>(x.Key, x.Value)));
            }
            catch (Exception ex)
            {
                Logger.AddLogAsync(ex);
                return Error(ex);
            }
        }
        #endregion

        /// <summary>
        /// Gives the spans of volt's line the numbers 1..n so that volt keeps the position its
        /// SortNumber asks for. Example: existing spans 1, 2, 3 and a new span with SortNumber 2.
        /// The old 2 is bumped to 3. Sorting the numbers 1, 3, 3 and 2 puts the new span second,
        /// and ties keep their list order because OrderBy is stable. The result is 1, new 2, old 2
        /// as 3, old 3 as 4. It only changes tracked entities; the caller saves.
        /// </summary>
        protected void ReOrderSortNum(Span volt)
        {
            // Tracked spans come first, so pending adds, edits and deletes are seen with their
            // current in-memory values.
            var orders = _db.Spans.Local.Where(x => x.LineId == volt.LineId).ToList();
            // Adds the database spans of the line that are not already tracked, so no span is
            // counted twice.
            orders.AddRange(_db.Spans.Where(x => x.LineId == volt.LineId && !orders.Select(o => o.Id).Contains(x.Id)));
            // Every other span holding volt's number is moved one place higher, so volt wins the
            // tie and the displaced span sorts after it.
            foreach (var item in orders.Where(x => x.SortNumber == volt.SortNumber).OrderBy(x => x.SortNumber))
            {
                if (item.Id != volt.Id)
                {
                    item.SortNumber = volt.SortNumber + 1;
                }
            }
            // Drops spans marked Deleted so they take no number in the final sequence.
            for (int i = 0; i < orders.Count; i++)
            {
                var entity = _db.Entry(orders[i]);
                if (entity.State == EntityState.Deleted)
                {
                    orders.Remove(orders[i]);
                }
            }
            // After sorting, each span's number is set to its 1-based position, which closes gaps
            // left by deletes and moves.
            orders = orders.OrderBy(x => x.SortNumber).ToList();
            for (int i = 0; i < orders.Count; i++)
            {
                var item = orders[i];
                if (item.SortNumber != i + 1)
                {
                    item.SortNumber = i + 1;
                }
            }
        }

        /// <summary>
        /// Lists the metering conditions of a span as items labelled by their date in dd.MM.yyyy
        /// form. The third ListItem argument is true only for the first entry.
        /// </summary>
        public ActionResult GetListSpanMeteringConditions(Guid spanId, bool worstIncluded)
        {
            try
            {
                var list = _db.MeteringConditions.Where(x => x.SpanId == spanId).ToList();
                if (worstIncluded)
                {
                    // With worstIncluded, a placeholder with Guid.Empty is put first. Its date is
                    // only a filler, because the label below shows "Наихудшие" for Guid.Empty, so
                    // this entry is the one marked first.
                    list.Insert(0, new MeteringCondition { Id = Guid.Empty, DateMetering = new DateTime(1900, 1, 1) });
                }
                return Json(list.Select((x,i) => new ListItem<Guid>(x.Id, x.Id == Guid.Empty ? "Наихудшие" : x.DateMetering.ToString("dd.MM.yyyy"), i == 0)));
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }
    }
}
