/*
 * Serves the grid and edit dialog for measurement records of one span, each stored as a
 * MeteringCondition with one or two PointBuildingSpan points (PointH1 and optionally PointH2).
 * EditRow either builds a new condition with its points or updates a tracked one, adding, changing
 * or dropping points, then saves once. LoadRows picks a span's conditions by point count, sorts
 * them by a grid column and flattens them to JSON. ChangedUsingMetering keeps at most one
 * condition per span flagged Using. All actions share the injected database context, and changes
 * made through it persist only when SaveChanges runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GlobalLibrary;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using SYVIRO.Data.Utilities;
using SYVIRO.Models;
using SYVIRO.Models.BussinessModels;
using Microsoft.Extensions.Caching.Memory;

namespace SYVIRO.Controllers
{
    public class MeteringConditionPointController : BaseSpanDependencyController<MeteringConditionPoint>
    {
        protected override string _partialViewPath => "Shared/EditDialogs/SpanPage/_editMeteringConditionPointPartial";
        protected override string _viewPath => "~/Views/Line/Span.cshtml";

        public MeteringConditionPointController(MVLContext context, IViewRenderService service, IMemoryCache cache) : base(context, service, cache)
        {
        }

        /// <summary>
        /// Loads the points of one measurement into a list, sorted by Distance.
        /// </summary>
        private IEnumerable<PointBuildingSpan> GetPointsMetering(Guid meteringId)
        {
            var points = _db.PointBuildingSpan.OrderBy(x => x.Distance).Where(x => x.MeteringConditionsId == meteringId).ToList();
            return points;
        }

        /// <summary>
        /// Upserts one point. If a row with the same Id exists, only Altitude, Distance and Height
        /// are copied onto the tracked entity. Otherwise the point gets a fresh Id when its Id is
        /// empty and is linked to the measurement before being added. Nothing is written here; the
        /// caller's SaveChanges persists it.
        /// </summary>
        private void UpdatePoint(PointBuildingSpan obj, Guid? meteringId)
        {
            var item = _db.PointBuildingSpan.FirstOrDefault(x => x.Id == obj.Id);
            if (item.IsNotNull())
            {
                item.Altitude = obj.Altitude;
                item.Distance = obj.Distance;
                item.Height = obj.Height;
                return;
            }

            if (obj.Id.IsEmpty())
                obj.Id = Guid.NewGuid();
            obj.MeteringConditionsId = meteringId.Value;
            _db.PointBuildingSpan.Add(obj);
        }
        /// <summary>
        /// An empty Id means a new measurement; any other Id must match a stored row or an error is
        /// returned. On success the response carries the row's Id, including the newly generated
        /// one.
        /// </summary>
        public override ActionResult EditRow(MeteringConditionPoint obj)
        {
            try
            {
                if(obj == null)
                    return Error("");
                if (obj.Id.IsEmpty())
                {
                    obj.Id = Guid.NewGuid();

                    // The entity reuses the generated obj.Id, so Success(obj.Id) below returns the
                    // stored key.
                    var meteringCondition = new MeteringCondition()
                    {
                        Id = obj.Id,
                        DateMetering = obj.DateMetering,
                        AirTemperature = obj.AirTemperature,
                        WindDirection = obj.WindDirection,
                        WindSpeed = obj.WindSpeed,
                        Using = obj.Using,
                        Curent = obj.Curent,
                        LocalOverheating = obj.LocalOverheating,
                        TypeAirPolutionId = obj.TypeAirPolutionId,
                        SpanId = obj.SpanId,
                    };

                    // The first point is always attached with a new Id. The second is attached
                    // only when it is present and not empty, which makes the measurement one-point
                    // or two-point.
                    var pb = obj.PointH1;
                    pb.Id = Guid.NewGuid();
                    meteringCondition.PointBuildingSpans.Add(pb);

                    pb = obj.PointH2;
                    if (pb.IsNotNull() && !pb.IsEmpty())
                    {
                        pb.Id = Guid.NewGuid();
                        meteringCondition.PointBuildingSpans.Add(pb);
                    }

                    _db.MeteringConditions.Add(meteringCondition);
                }
                else
                {
                    // Points are eagerly loaded so the removal loop below can detach them from the
                    // collection.
                    var item = _db.MeteringConditions.Include(x=>x.PointBuildingSpans).FirstOrDefault(x => x.Id == obj.Id);
                    if (item.IsNull())
                        return Error("Замер не найден");
                    item.Update(obj);

                    UpdatePoint(obj.PointH1, obj.Id);

                    // A missing or empty PointH2 on edit turns a two-point measurement into a
                    // one-point one.
                    var pb = obj.PointH2;
                    if (pb.IsNotNull() && !pb.IsEmpty())
                        UpdatePoint(pb, obj.Id);
                    else
                    {
                        // Keeps only PointH1. For example, stored points {A, B} with PointH1.Id ==
                        // A leave B to be removed, and {A} is left as it is.
                        var bigP = item.PointBuildingSpans.Where(x => x.Id != obj.PointH1.Id).ToList();
                        foreach (var p in bigP)
                        {
                            item.PointBuildingSpans.Remove(p);
                        }
                    }
                }
                // One SaveChanges commits the new or edited condition together with all point
                // changes. Any exception is turned into an Error response.
                _db.SaveChanges();
                return Success(obj.Id);
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        /// <summary>
        /// Deletes only when the row exists and IsApplyDelete allows it. A missing id, or a refused
        /// delete, still returns Success.
        /// </summary>
        public override ActionResult RemoveRow(Guid id)
        {
            try
            {
                var del = _db.MeteringConditions.FirstOrDefault(x => x.Id == id);
                if (del.IsNotNull() && del.IsApplyDelete())
                {
                    _db.Remove(del);
                    _db.SaveChanges();
                }

                return Success();
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        public override ActionResult LoadRows(string sidx, string sord, Guid spanId, string param)
        {
            try
            {
                // A param that converts to 0 selects one-point measurements and any other value
                // selects two-point ones. For example, "0" gives 1 and "1" gives 2.
                var typeMeter = (param.ToInt() == 0) ? 1 : 2;
                // AsEnumerable moves the Count filter into memory, so all of the span's conditions
                // and their points are loaded before rows are dropped by point count.
                IEnumerable<MeteringCondition> rows = _db.MeteringConditions.AsNoTracking().Where(x => x.SpanId == spanId).Include(x => x.TypeAirPolution).Include(x => x.PointBuildingSpans).Include(x=>x.Span)
                    .AsEnumerable().Where(x => x.PointBuildingSpans.Count() == typeMeter);
                var response = new List<MeteringConditionPoint>();
                foreach (var x in rows)
                {
                    response = response.Append(new MeteringConditionPoint(x)).ToList();
                    // Points are attached sorted by Distance.
                    response.Last().Points = x.PointBuildingSpans.OrderBy(p => p.Distance).ToList();
                }

                // Only "asc" in any letter case sorts ascending; every other sord value sorts
                // descending. An sidx that matches no case leaves the loaded order unchanged. A
                // null sord throws and ends in the catch below.
                if (sord.ToLower() == "asc")
                {
                    switch (sidx)
                    {
                        case "amperage": response = response.OrderBy(x => x.Curent).ToList(); break;
                        case "tWire": response = response.OrderBy(x => x.WireTemperature).ToList(); break;
                        case "vWind": response = response.OrderBy(x => x.WindSpeed).ToList(); break;
                        case "directionWind": response = response.OrderBy(x => x.WindDirection).ToList(); break;
                        case "beginVoltage": response = response.OrderBy(x => x.TensionWire).ToList(); break;
                        case "weather": response = response.OrderBy(x => x.TypeAirPolution.Name).ToList(); break;
                        case "tAir": response = response.OrderBy(x => x.AirTemperature).ToList(); break;
                        // A missing point sorts as 0, so rows without that point come first when
                        // ascending.
                        case "altitudeH1": response = response.OrderBy(x => x.PointH1 == null ? 0: x.PointH1.Altitude).ToList(); break;
                        case "sizeMidSpanH1": response = response.OrderBy(x => x.PointH1 == null ? 0 : x.PointH1.Height).ToList(); break;
                        case "altitudeH2": response = response.OrderBy(x => x.PointH2 == null ? 0 : x.PointH2.Altitude).ToList(); break;
                        case "sizeMidSpanH2": response = response.OrderBy(x => x.PointH2 == null ? 0 : x.PointH2.Height).ToList(); break;
                        case "localOverheating": response = response.OrderBy(x => x.LocalOverheating).ToList(); break;
                    } 
                } 
                else
                    switch (sidx)
                    {
                        case "amperage": response = response.OrderByDescending(x => x.Curent).ToList(); break; 
                        case "tWire": response = response.OrderByDescending(x => x.WireTemperature).ToList(); break;
                        case "vWind": response = response.OrderByDescending(x => x.WindSpeed).ToList(); break;
                        case "directionWind": response = response.OrderByDescending(x => x.WindDirection).ToList(); break;
                        case "beginVoltage": response = response.OrderByDescending(x => x.TensionWire).ToList(); break;
                        case "weather": response = response.OrderByDescending(x => x.TypeAirPolution.Name).ToList(); break;
                        case "tAir": response = response.OrderByDescending(x => x.AirTemperature).ToList(); break;
                        case "altitudeH1": response = response.OrderByDescending(x => x.PointH1 == null ? 0 : x.PointH1.Altitude).ToList(); break;
                        case "sizeMidSpanH1": response = response.OrderByDescending(x => x.PointH1 == null ? 0 : x.PointH1.Height).ToList(); break;
                        case "altitudeH2": response = response.OrderByDescending(x => x.PointH2 == null ? 0 : x.PointH2.Altitude).ToList(); break;
                        case "sizeMidSpanH2": response = response.OrderByDescending(x => x.PointH2 == null ? 0 : x.PointH2.Height).ToList(); break;
                        case "localOverheating": response = response.OrderByDescending(x => x.LocalOverheating).ToList(); break;
                    } 

                // Rows without a point send empty strings for its fields. Curent, WireTemperature
                // and TensionWire are rounded with Math.Round's default to-even rule, so 2.5
                // becomes 2 and 3.5 becomes 4. The "/" in the date format is the current culture's
                // date separator.
                return Json(response.Select(x => new
                {
                    id = x.Id,
                    dateMetering = x.DateMetering.ToString("dd/MM/yyyy"),
                    amperage = Math.Round(x.Curent, 0),
                    tWire = Math.Round(x.WireTemperature, 0),
                    vWind = x.WindSpeed,
                    directionWind = x.WindDirection,
                    beginVoltage = Math.Round(x.TensionWire),
                    using_ = x.Using,
                    weather = x.TypeAirPolution.Name,
                    typeWeatherId = x.TypeAirPolutionId,
                    tAir = x.AirTemperature,
                    sizeMidSpanH1 = x.PointH1.IsNotNull() ? x.PointH1.Height.ToViewNumber() : "",
                    pointId1 = x.PointH1.IsNotNull() ? x.PointH1.Id.ToString() : "",
                    distance1 = x.PointH1.IsNotNull() ? x.PointH1.Distance.ToString(): "",
                    altitudeH1 = x.PointH1.IsNotNull() ? x.PointH1.Altitude.ToViewNumber() : "",
                    sizeMidSpanH2 = x.PointH2.IsNotNull() ? x.PointH2.Height.ToViewNumber() : "",
                    pointId2 = x.PointH2.IsNotNull() ? x.PointH2.Id.ToString() : "",
                    altitudeH2 = x.PointH2.IsNotNull() ? x.PointH2.Altitude.ToViewNumber() : "",
                    distance2 = x.PointH2.IsNotNull() ? x.PointH2.Distance.ToString() : "",
                    localOverheating = x.LocalOverheating,
                }));
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        /// <summary>
        /// Reports the point count (1 or 2) of the first condition found for the span. A span with
        /// no measurements yields an Error instead.
        /// </summary>
        public ActionResult GetTypeMetering(Guid spanId)
        {
            var metering = _db.MeteringConditions.AsNoTracking().Include(x=>x.PointBuildingSpans).FirstOrDefault(x => x.SpanId == spanId);
            var count = metering?.PointBuildingSpans?.Count();
            if (count != null)
                return Success(count);
            return Error("Не удалось получить тип замера");
        }

        /// <summary>
        /// Sets Using to flag on the chosen condition and clears it on every other condition of the
        /// span, so at most one stays flagged. An id outside the span clears them all. Failures are
        /// logged before the error is returned.
        /// </summary>
        [HttpGet]
        public ActionResult ChangedUsingMetering(Guid id, Guid spanId, bool flag)
        {
            try
            {
                var rows = _db.MeteringConditions.Where(x => x.SpanId == spanId);
                foreach (var item in rows)
                {
                    if (item.Id == id)
                        item.Using = flag;
                    else
                        item.Using = false;
                }

                _db.SaveChanges();
                return Success("Данные успешно изменены");
            }
            catch (Exception ex)
            {
                Logger.AddLogAsync(ex);
                return Error(ex);
            }
        }


    }
}
