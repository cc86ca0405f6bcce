/*
 * Serves the line grid and its edit dialog. It loads the lines linked to one dc record, sorts them
 * in memory and projects them to JSON. It saves edits to a line together with its DcLine link
 * rows, and each link carries a sort number that applies only within its dc. Other actions change
 * a line's connection type, delete a line, or delete only its spans with their dependent rows, and
 * small GET actions answer uniqueness checks with 200 OK or 409 Conflict. Every action works
 * through the _db context from BaseController.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using SYVIRO.Models;
using GlobalLibrary;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.EntityFrameworkCore;
using SYVIRO.Models.Enums;
using SYVIRO.Models.Helpers;
using GlobalLibrary.Models;
using SYVIRO.Data.Utilities;

namespace SYVIRO.Controllers
{
    public class LineController : BaseController
    {
        public LineController(MVLContext context, IViewRenderService service, IMemoryCache cache) : base(context, service, cache)
        {
        }

        /// <summary>
        /// Gives the base controller the partial view path for the line edit dialog.
        /// </summary>
        protected override string _partialViewPath { get { return  @"Shared/EditDialogs/LinePage/_editLinePartial"; } }

        public IActionResult Index()
        {
            return View("Line");
        }
        public ActionResult Span()
        {
            return View("Span");
        }

        /// <summary>
        /// sidx picks the sort column, and an unknown sidx keeps the order the database returned.
        /// Any sord other than "asc", in any letter case, sorts descending.
        /// </summary>
        public ActionResult LoadRows(string sidx, string sord, Guid dcLineId)
        {
            try
            {
                // Loads each link of the dc with its line, and the line's spans, dc links and
                // voltage class, without change tracking. Identity resolution makes a line reached
                // through several includes one shared instance. AsEnumerable makes the sorting
                // below run in memory rather than in SQL.
                IEnumerable<DcLine> obj = _db.DcLine.Where(x=>x.DcID == dcLineId).AsNoTrackingWithIdentityResolution().Include(x => x.Line).ThenInclude(x => x.Spans).Include(x => x.Line).ThenInclude(x => x.Dcs).Include(x => x.Line).ThenInclude(x => x.VoltageClass).AsEnumerable();
                if (sord.ToLower() == "asc")
                {
                    switch (sidx)
                    {
                        case "sortNum":
                            obj = obj.OrderBy(x => x.SortNumber);
                            break;
                        case "nameFrom":
                            obj = obj.OrderBy(x => x.Line.NameFrom);
                            break;
                        case "nameTo":
                            obj = obj.OrderBy(x => x.Line.NameTo);
                            break;
                        case "nameDc":
                            obj = obj.OrderBy(x => x.Line.Name);
                            break;
                        // This key sorts on the enum value itself, not on the description text
                        // that the stateNameLineId column shows.
                        case "stateNameLineId":
                            obj = obj.OrderBy(x => x.Line.StateLineID);
                            break;
                        case "voltageClass":
                            obj = obj.OrderBy(x => x.Line.VoltageClass.Name);
                            break;
                        case "span":
                            // Sorts by the number of spans loaded by the include above, so lines
                            // with no spans come first in ascending order.
                            obj = obj.OrderBy(x => x.Line.Spans.Count);
                            break;
                        case "uniqueLineId":
                            obj = obj.OrderBy(x => x.Line.UniqueLineID);
                            break;
                        case "stateLineId":
                            obj = obj.OrderBy(x => x.Line.StateLineID.ToInt());
                            break;
                    }
                }
                else
                {
                    switch (sidx)
                    {
                        case "sortNum":
                            obj = obj.OrderByDescending(x => x.SortNumber);
                            break;
                        case "nameFrom":
                            obj = obj.OrderByDescending(x => x.Line.NameFrom);
                            break;
                        case "nameTo":
                            obj = obj.OrderByDescending(x => x.Line.NameTo);
                            break;
                        case "nameDc":
                            obj = obj.OrderByDescending(x => x.Line.Name);
                            break;
                        case "stateNameLineId":
                            obj = obj.OrderByDescending(x => x.Line.StateLineID);
                            break;
                        case "voltageClass":
                            obj = obj.OrderByDescending(x => x.Line.VoltageClass.Name);
                            break;
                        case "span":
                            obj = obj.OrderByDescending(x => x.Line.Spans.Count);
                            break;
                        case "uniqueLineId":
                            obj = obj.OrderByDescending(x => x.Line.UniqueLineID);
                            break;
                        case "stateLineId":
                            obj = obj.OrderByDescending(x => x.Line.StateLineID.ToInt());
                            break;
                    }
                }
                // Materializes the sorted sequence once before it is projected.
                List<DcLine> one = obj.ToList();

                // id is the line's Id, not the link's key. sortNumber comes from the link, so it
                // is the number within dcLineId. dcs lists every dc the line is linked to.
                // stateNameLineId is an empty string when StateLineID is 0 or below, and the enum
                // description otherwise.
                return Json(one.Select(x => new
                {
                    id = x.Line.Id,
                    sortNumber = x.SortNumber,
                    dcs = x.Line.Dcs.Select(dc => dc.DcID),
                    uniqueLineId = x.Line.UniqueLineID,
                    name = x.Line.Name,
                    nameFrom = x.Line.NameFrom,
                    nameTo = x.Line.NameTo,
                    voltageClass = x.Line.VoltageClass.Name,
                    voltageClassId = x.Line.VoltageClassId,
                    span = x.Line.Spans.Count,
                    stateNameLineId = x.Line.StateLineID > 0 ? EnumHelper.GetDescription(x.Line.StateLineID) : "",
                    stateLineId = (x.Line.StateLineID).ToInt(),
                    typeConnection = (x.Line.TypeEquipmentConnection).ToInt()
                }));
            }
            catch (Exception e)
            {
                // Blocks until the log write finishes, then returns the error result.
                Logger.AddLogAsync(e).GetAwaiter().GetResult();
                return Error(e);
            }
        }

        /// <summary>
        /// Loads the tracked line, sets its connection type and saves. If no line has the id, it
        /// returns an error message and nothing is written.
        /// </summary>
        public ActionResult UpdateTypeConnection(Guid id, ETypeLineEqConnection conn)
        {
            try
            {
                Line line = _db.Lines.FirstOrDefault(x => x.Id == id);
                if (line == null)
                {
                    return Error("Линия была удалена");
                }
                line.TypeEquipmentConnection = conn;
                _db.SaveChanges();
                return Success(true);
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        public ActionResult GetFilterDialog()
        {
            try
            {
                // The filter dialog markup is rendered to a string and returned inside the Success
                // payload.
                return Success(RenderPartialViewToStringAcrossService("Shared/FilterDialogs/Line/_filterGrLine"));
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Deletes the line only when it exists and IsApplyDelete() returns true. Success is
        /// returned in every case without an exception, so the caller cannot tell a refused delete
        /// from a performed one.
        /// </summary>
        public virtual ActionResult RemoveRow(Guid id)
        {
            try
            {
                Line obj = _db.Lines.FirstOrDefault(x => x.Id == id);
                if (obj.IsNotNull() && obj.IsApplyDelete())
                {
                    _db.Remove(obj);
                    _db.SaveChanges();
                }
                return Success();
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e);
                return Error(e);
            }
        }

        /// <summary>
        /// Removes all spans of the line, together with each span's barriers, metering conditions
        /// and reliefs. The line itself is kept.
        /// </summary>
        public virtual ActionResult ClearLine(Guid lineid)
        {
            try
            {
                List<Span> spans = _db.Spans.Where(x => x.LineId == lineid).ToList();
                foreach (var span in spans)
                {
                    // Each RemoveRange runs a separate query per span and marks the rows it finds
                    // for removal.
                    _db.Barriers.RemoveRange(_db.Barriers.Where(x => x.SpanId == span.Id));
                    _db.MeteringConditions.RemoveRange(_db.MeteringConditions.Where(x => x.SpanId == span.Id));
                    _db.Reliefs.RemoveRange(_db.Reliefs.Where(x => x.SpanId == span.Id));
                };
                // Spans are marked after their dependent rows, and the single SaveChanges below
                // commits all of these removals together.
                _db.Spans.RemoveRange(spans);
                _db.SaveChanges();
                return Success("Все пролеты линии {" + lineid.ToString() + "} удалены");
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e);
                return Error(e);
            }
        }

        /// <summary>
        /// Creates or updates a line and its DcLine links. editDcId is the dc whose number the form
        /// edits: its link takes obj.SortNumber. Every other dc in idDcs keeps its stored number,
        /// or gets DcLineHelper.GetMaxNumber when it is newly linked.
        /// </summary>
        public virtual ActionResult EditRow(Line obj, Guid editDcId, Guid[] idDcs = null)
        {
            try
            {
                if (obj == null)
                {
                    return Error("");
                }

                // A new line gets its id here, because the link rows built below need it before
                // obj.Id is assigned.
                var id = obj.Id.IsEmpty() ? Guid.NewGuid() : obj.Id;

                // Loads the tracked stored line with its links. For a new line, or an unknown id,
                // this is null.
                var entity = _db.Lines.Include(x => x.Dcs).FirstOrDefault(x => x.Id == obj.Id);
                foreach (Guid dcId in idDcs)
                {
                    var number = 0;
                    // Example: a line already in dc A with number 5 and newly linked to dc B gives
                    // A's link 5 and B's link the value of GetMaxNumber(B). This number is ignored
                    // for editDcId.
                    number = entity?.Dcs?.FirstOrDefault(x => x.DcID == dcId)?.SortNumber ?? DcLineHelper.GetMaxNumber(dcId, _db);
                    if (dcId == editDcId)
                    {
                        obj.Dcs.Add(new DcLine() { SortNumber = obj.SortNumber, DcID = dcId, LineId = id });                       
                    }
                    else
                    {
                        obj.Dcs.Add(new DcLine() { SortNumber = number, DcID = dcId, LineId = id });
                    }
                }

                // For a new line, adding obj also adds the link rows collected in obj.Dcs.
                if (obj.Id.IsEmpty())
                {
                    obj.Id = id;
                    _db.Lines.Add(obj);
                }
                else
                {
                    // A stored line is written only when IsChange(obj) returns true. Otherwise the
                    // collected links are never attached and no changes are marked for saving.
                    if (entity.IsNotNull() && entity.IsChange(obj))
                    {

                        entity.Update(obj);
                        // change dc line number

                        foreach (DcLine dc in entity.Dcs)
                        {
                            // Reconciles stored links with posted ones. A posted link that matches
                            // a stored one is dropped from obj.Dcs because the stored row stays.
                            // For editDcId with a changed number, the stored row takes the new
                            // number. A stored link with no posted match is deleted.
                            var el = obj.Dcs.FirstOrDefault(x => x.DcID == dc.DcID && x.LineId == dc.LineId);
                            // Example: stored number 3 for editDcId and posted 7 fails this test
                            // and falls to the next branch, which sets the stored row to 7. Posted
                            // links for other dcs always keep their stored number.
                            if (el != null && (el.DcID != editDcId || (el.DcID == editDcId && dc.SortNumber == el.SortNumber)))
                            {
                                obj.Dcs.Remove(el);
                                continue;
                            }
                            if (el != null && el.DcID == editDcId && dc.SortNumber != el.SortNumber)
                            {
                                dc.SortNumber = el.SortNumber;
                                obj.Dcs.Remove(el);
                                continue;
                            }
                            // Reached only when the dc is no longer among the selected ones.
                            _db.Entry(dc).State = EntityState.Deleted;
                        } 

                        // Only links for newly selected dcs are left in obj.Dcs at this point, and
                        // they are attached to the tracked line.
                        foreach (DcLine dc in obj.Dcs)
                        {
                            entity.Dcs.Add(dc);
                        }
                    }
                }
                _db.SaveChanges();
                // Returns the line's id, which is the generated one for a new line.
                return Success(obj.Id);
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e);
                return Error(e);
            }
        }


        //for span

        public ActionResult LoadLineRow(Guid lineId)
        {
            try
            {
                // Returns one line with the same field names as LoadRows. Here sortNumber is the
                // line's own SortNumber, not a link's number, and the state and connection fields
                // are left out.
                Line line = _db.Lines.AsNoTracking().Include(x => x.Dcs).Include(x => x.VoltageClass).Include(x => x.Spans).FirstOrDefault(x => x.Id == lineId);
                if (line == null)
                {
                    return Error("Не найдена линия для редактирования");
                }
                return Success(new
                {
                    id = line.Id,
                    sortNumber = line.SortNumber,
                    dcs = line.Dcs.Select(dc => dc.DcID),
                    uniqueLineId = line.UniqueLineID,
                    name = line.Name,
                    nameFrom = line.NameFrom,
                    nameTo = line.NameTo,
                    voltageClass = line.VoltageClass.Name,
                    voltageClassId = line.VoltageClassId,
                    span = line.Spans.Count
                });
            }
            catch (Exception)
            {
                // Any exception gives the same fixed message and is not logged.
                return Error("Не удалось получить линию. Ошибка на сервере.");
            }
        }

        #region Unique

        [HttpGet]
        public virtual ActionResult IsUniqueName(string nameObj, Guid? id)
        {
            try
            {
                // A missing id means the check is for a new line.
                if (id.HasValue == false || id == null)
                {
                    if (_db.Lines.AsNoTracking().Any(x => x.Name.ToUpper() == nameObj.ToUpper()))
                    {
                        return StatusCode(409);
                    }
                }
                else
                {
                    if (_db.Lines.AsNoTracking().Any(x => x.Name.ToUpper() == nameObj.ToUpper() && x.Id != id.Value))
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

        [HttpGet]
        public virtual ActionResult IsUniqueSortNumber(int sortNumObj, Guid dcId, Guid? id)
        {
            try
            {
                // Sort numbers only need to be unique within one dc, so the same number in another
                // dc does not clash.
                var q = _db.DcLine.AsNoTracking().Where(x => x.SortNumber == sortNumObj && x.DcID == dcId);
                if (id != null && id.HasValue)
                {
                    // Example: if line X holds number 4 in this dc, checking 4 for X returns OK,
                    // while checking 4 for any other line or a new one returns 409.
                    if (q.Where(x => x.LineId != id.Value).Any())
                    {
                        return StatusCode(409);
                    }
                }
                else
                {
                    if (q.Any())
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

        [HttpGet]
        public virtual ActionResult IsUniqueLineNumber(string numObj, Guid? id)
        {
            try
            {
                if (id.HasValue == false || id == null)
                {
                    if (_db.Lines.AsNoTracking().Any(x => x.UniqueLineID.ToUpper() == numObj.ToUpper()))
                    {
                        return StatusCode(409);
                    }
                }
                else
                {
                    if (_db.Lines.AsNoTracking().Any(x => x.UniqueLineID.ToUpper() == numObj.ToUpper() && x.Id != id.Value))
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

        [HttpGet]
        public ActionResult GetActualStateLineId(string numObj, Guid? id)
        {
            try
            {
                // The dictionary maps each EStateUniqueLineId value to its text, and the result is
                // a list of value and text items sorted by text.
                Dictionary<int, string> dictionary = EnumHelper.GetListParam<EStateUniqueLineId>();
                List<ListItem<int>> list = new List<ListItem<int>>();
                foreach (int key in dictionary.Keys)
                {
                    list.Add(new ListItem<int>(key, dictionary[key]));
                }
                return Success(list.OrderBy(x => x.Text));
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        [HttpGet]
        public ActionResult GetMaxNum(Guid dcId)
        {
            // A result of -1 is treated as failure and reported as an error. Any other value is
            // returned as the next number to offer.
            var maxNumber = DcLineHelper.GetMaxNumber(dcId, _db);
            if (maxNumber == -1)
            {
                return Error("Не удалось получить номер с сервера");
            }
            return Success(maxNumber);
        }

        #endregion
    }
}
