/*
 * Serves grid rows for the barriers of one span and saves edits to a single barrier. LoadRows
 * takes the span's rows from GetRows, loads their relief, span, line and barrier type, and sorts
 * by the requested column and direction. It then loads the allowable-distance norms for the
 * voltage class of the span's line and attaches to each row the matching norm's height plus two
 * caption strings. EditRow inserts a barrier when its Id is empty and otherwise copies the posted
 * fields onto the stored one. Both actions answer with BaseController's JSON success or error
 * shapes.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;

using SYVIRO.Models;
using SYVIRO.Models.Enums;
using SYVIRO.Data.Utilities;
using GlobalLibrary;

namespace SYVIRO.Controllers
{
    public class BarrierController : BaseSpanDependencyController<Barrier>
    {
        /// <summary>
        /// Partial view that BaseController.GetEditPartial renders to build the barrier edit
        /// dialog.
        /// </summary>
        protected override string _partialViewPath => "Shared/EditDialogs/SpanPage/_editBarrierPartial";
        protected override string _viewPath => "~/Views/Line/Span.cshtml";

        public BarrierController(MVLContext context, IViewRenderService service, IMemoryCache cache) : base(context, service, cache)
        {
        }

        #region Actions

        /// <summary>
        /// sidx names the grid column and sord its direction. Any sord other than "asc"
        /// (case-insensitive) sorts descending, and an unknown sidx leaves the query in its
        /// original order.
        /// </summary>
        public override ActionResult LoadRows(string sidx, string sord, Guid spanId, string param)
        {
            try
            {
                // Loads the navigations read by the later steps, such as TypeBarrier.Name, which
                // is used both for sorting by type and for each row's type column.
                IQueryable<Barrier> list = GetRows(spanId)
                    .Include(x => x.Relief)
                    .Include(x => x.Span)
                    .Include(x => x.Span.Line)
                    .Include(x => x.TypeBarrier);

                #region Сортировка

                // Sorting is composed onto the IQueryable, so it runs as part of the query when
                // ToList executes below.
                if (sord.ToLower() == "asc")
                {
                    switch (sidx)
                    {
                        case "distance":
                            list = list.OrderBy(x => x.DistanceBarrier);
                            break;
                        case "heightObject":
                            list = list.OrderBy(x => x.HeightBarrier);
                            break;
                        case "heightObjectSeaLevel":
                            list = list.OrderBy(x => x.Altitude);
                            break;
                        case "distanceWireAndObject":
                            list = list.OrderBy(x => x.WireToBarrierHeight);
                            break;
                        case "distanceEarthToWl":
                            list = list.OrderBy(x => x.TotalHeight);
                            break;
                        case "type":
                            list = list.OrderBy(x => x.TypeBarrier.Name);
                            break;
                    }
                }
                else
                {
                    switch (sidx)
                    {
                        case "distance":
                            list = list.OrderByDescending(x => x.DistanceBarrier);
                            break;
                        case "heightObject":
                            list = list.OrderByDescending(x => x.HeightBarrier);
                            break;
                        case "heightObjectSeaLevel":
                            list = list.OrderByDescending(x => x.Altitude);
                            break;
                        case "distanceWireAndObject":
                            list = list.OrderByDescending(x => x.WireToBarrierHeight);
                            break;
                        case "distanceEarthToWl":
                            list = list.OrderByDescending(x => x.TotalHeight);
                            break;
                        case "type":
                            list = list.OrderByDescending(x => x.TypeBarrier.Name);
                            break;
                    }
                }

                #endregion

                #region Описание

                // If the span is not found, Guid.Empty stays as the filter, so the norm list below
                // holds only norms stored with an empty voltage class.
                Guid voltageClassId = Guid.Empty;
                var span = _db.Spans
                    .Include(i => i.Line)
                    .FirstOrDefault(x => x.Id == spanId);
                if (span != null)
                {
                    voltageClassId = span.Line.VoltageClassId;
                }

                // The norms are read once into memory without tracking, so each row's
                // GetAllowableDistanceBarrier call picks from this list instead of querying again.
                var qrAlDist = _db.AllowableDistanceBarriers
                        .AsNoTracking()
                        .Where(x => x.VoltageClassId == voltageClassId)
                        .ToList();

                // Builds the temperature caption from the norm's TemperatureNorming mode and the
                // span's TemperatureNormingValue. When that value is null, I_Up, I_Dn and
                // WindNormat show 40 and Specified shows 15; for example, WindNormat with no value
                // gives "t=99% max (40°С)". A null norm or any other mode yields an empty string.
                Func<AllowableDistanceBarrier, string> convTemper = x =>
                {
                    var result = string.Empty;
                    if (x != null)
                    {
                        if (x.TemperatureNorming == EDistanceTemperatureNorming.I_Up)
                        {
                            result = string.Format("t=max ({0}°С)", span.TemperatureNormingValue ?? 40f);
                        }
                        else if (x.TemperatureNorming == EDistanceTemperatureNorming.I_Dn)
                        {
                            result = string.Format("t=max ({0}°С)", span.TemperatureNormingValue ?? 40f);
                        }
                        else if (x.TemperatureNorming == EDistanceTemperatureNorming.WindNormat)
                        {
                            result = string.Format("t=99% max ({0}°С)", span.TemperatureNormingValue ?? 40f);
                        }
                        else if (x.TemperatureNorming == EDistanceTemperatureNorming.Specified)
                        {
                            result = string.Format("t=Зад. ({0}°С)", span.TemperatureNormingValue ?? 15f);
                        }
                    }
                    return result;
                };

                // Maps the norm's CurrentNorming to a fixed label for I_1_3 and I_0; a null norm
                // or any other mode yields an empty string.
                Func<AllowableDistanceBarrier, string> convCurrent = x =>
                {
                    var result = string.Empty;
                    if (x != null)
                    {
                        if (x.CurrentNorming == EDistanceCurrentNorming.I_1_3)
                        {
                            result = "I-учитываем";
                        }
                        else if (x.CurrentNorming == EDistanceCurrentNorming.I_0)
                        {
                            result = "I=0";
                        }
                    }
                    return result;
                };

                // ToList runs the sorted query first, so the projection, with its lambdas and
                // GetAllowableDistanceBarrier calls, works on loaded entities. A row with no
                // relief sends Guid.Empty as reliefId. The height is the norm's Height rounded to
                // two places, for example 7.456 becomes 7.46, and a row with no matching norm gets
                // 0.
                var qrData = list.ToList()
                    .Select(x => new
                    {
                        id = x.Id,
                        distance = x.DistanceBarrier,
                        heightObject = x.HeightBarrier,
                        heightObjectSeaLevel = x.Altitude,
                        distanceWireAndObject = x.WireToBarrierHeight,
                        distanceEarthToWl = x.TotalHeight,
                        type = x.TypeBarrier.Name,
                        typeBarrierId = x.TypeBarrierId,
                        reliefId = x.ReliefId ?? Guid.Empty,
                        strIType = convCurrent(x.GetAllowableDistanceBarrier(qrAlDist)),
                        strTemperatureNorming = convTemper(x.GetAllowableDistanceBarrier(qrAlDist)),
                        height = Math.Round(x.GetAllowableDistanceBarrier(qrAlDist)?.Height ?? 0, 2),
                    });

                #endregion

                return Json(qrData);
            }
            catch (Exception ex)
            {
                // The exception is logged and returned in the JSON error shape, so the grid
                // receives success=false with the exception message instead of an HTTP error
                // status.
                Logger.AddLogAsync(ex);
                return Error(ex);
            }
        }

        /// <summary>
        /// Performs an insert or update keyed on obj.Id, where an empty Id means a new barrier. On
        /// success it returns the saved Id as the result.
        /// </summary>
        public override ActionResult EditRow(Barrier obj)
        {
            try
            {
                // A null model is answered with an error whose message is empty.
                if (obj == null)
                {
                    return Error("");
                }

                if (obj.Id.IsEmpty())
                {
                    obj.Id = Guid.NewGuid();
                    // An empty relief Id coming from the form is stored as null, so the new row
                    // has no relief rather than a relief id of Guid.Empty.
                    if (obj.ReliefId.HasValue && obj.ReliefId.Value.IsEmpty()) { obj.ReliefId = null; }
                    _db.Barriers.Add(obj);
                }
                else
                {
                    // The posted values are copied with Update onto the entity that this context
                    // loaded, rather than attaching obj, so the context tracks a single instance
                    // for this Id.
                    var item = _db.Barriers.FirstOrDefault(x => x.Id == obj.Id); // Из-за того, что объект уже был добавлен в контекст и в этот контекст пытаются добавить вложенную дочернюю связь
                    if (item.IsNotNull())
                    {
                        item.Update(obj);
                    }
                    else
                    {
                        return Error("Не найдено препятствие для редактирования");
                    }
                }
                // A single SaveChanges call commits whichever path ran, insert or update.
                _db.SaveChanges();

                return Success(obj.Id);
            }
            catch (Exception ex)
            {
                Logger.AddLogAsync(ex);
                return Error(ex);
            }
        }

        #endregion Actions
    }
}
