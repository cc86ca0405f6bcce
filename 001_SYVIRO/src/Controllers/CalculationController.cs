/*
 * Turns stored lines, spans, metering conditions and terminal equipment into calculation
 * contracts, runs them through CalculateApiN, and returns the results as JSON or as rendered
 * partial views. A typical action resolves the current user, creates a LoggerCalculateHelper and a
 * CalculateApiN around it, and builds contracts through GetModelContract,
 * GetSpanModelContractRange or GetModelLineContract. It then calls one calculation and often
 * SaveSteps on the logger. Several actions also store their results in IMemoryCache under keys
 * made of a prefix, the entity id and the user id. Terminal-equipment reports go through
 * CalculateTerminals, which merges identical equipment, calculates once, and derives the full and
 * repair variants with CalculateCurrent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using Microsoft.AspNetCore.Mvc;
using SYVIRO.Models;
using SYVIRO.Calculate;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;
using SYVIRO.Calculate.Logger.Attributes;
using SYVIRO.Models.CalcViewModels;
using Newtonsoft.Json;
using GlobalLibrary;
using Microsoft.AspNetCore.Hosting;
using System.Text;
using Microsoft.EntityFrameworkCore;
using SYVIRO.Data.Extensions;
using SYVIRO.Calculate.Models.ApiModels;
using SYVIRO.Models.ContractModels.Line;
using MvlHelper;
using Microsoft.Extensions.Caching.Memory;
using System.Threading.Tasks;
using SYVIRO.Data;
using SYVIRO.Calculate.Logger;
using Microsoft.AspNetCore.Identity;
using SYVIRO.Calculate.Models;

namespace SYVIRO.Controllers
{
    /// <summary>
    /// The only field declared here is the ice table. Each action creates its own logger and api
    /// for its request, so no calculation object outlives a request except what is put into _cache.
    /// _db, _cache, Logger and UserProvider come from BaseController.
    /// </summary>
    public class CalculationController: BaseController
    {
        /// <summary>
        /// Indexed by the span's IndexAreaIce converted with ToInt(0) to pick the WallIce value of
        /// a generated condition. Index 0 gives 1.0 and index 6 gives 4.0, rising by 0.5 per step.
        /// An index below 0 or above 6 throws IndexOutOfRangeException.
        /// </summary>
        private float[] _coeffRegionIce = new float[] { 1.0f, 1.5f, 2, 2.5f, 3, 3.5f, 4 };

        /// <summary>
        /// Dependencies arrive through DI and are handed to BaseController; the user manager is
        /// also kept in _userManager.
        /// </summary>
        public CalculationController(
            MVLContext context,
            IServiceProvider service,
            IMemoryCache cache,
            IHostingEnvironment hostingEnv,
            UserManager<SYVIRO.Models.ApplicationUser> userManager) : base(context, service, cache, hostingEnv, userManager)
        {
            _userManager = userManager;
        }

        /// <summary>
        /// No calculation happens here; the dialog partial is rendered without a model and returned
        /// as a JSON string.
        /// </summary>
        public ActionResult GetOverloadCalcPartial()
        {
            try
            {
                return Json(RenderPartialViewToString("~/Views/Line/SpanOverloadCalc.cshtml"));
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Calculates the overload current of one span for a duration and a target wire
        /// temperature. conditionId selects the starting conditions: null keeps the condition built
        /// from the span's metering flagged Using, Guid.Empty asks Condition.WorstConditions for a
        /// norm-based case, and any other value loads that MeteringConditions row. Both inputs are
        /// checked against the chosen condition before the calculation runs.
        /// </summary>
        public ActionResult GetOverloadCalcSpan(Guid spanId, float time, float temperature, Guid? conditionId)
        {
            try
            {
                var user = GetCurrentUser();
                if (user.IsNull())
                {
                    return Error("Не обнаружен пользователь");
                }
                // The helper is created with the Custom level and switched to Prog_Test before the
                // api receives it. The same three steps open most actions below.
                var logger = new LoggerCalculateHelper<MVLContext>(user.GetUserName(), user.Dc.Name, SYVIRO.Calculate.Logger.Attributes.ELogLevel.Custom);
                logger.Level = ELogLevel.Prog_Test;
                var api = new CalculateApiN<LoggerCalculateHelper<MVLContext>>(logger);

                // A one-element id list reuses the range loader. FirstOrDefault yields null for an
                // unknown id or when the span has no metering flagged Using, because the loader
                // skips such spans.
                var span = GetSpanModelContractRange(new List<Guid>(2) { spanId }, api).FirstOrDefault();
                Condition condition = null;
                if (conditionId != null)
                {
                    // Guid.Empty selects conditions derived from the span's temperature norming
                    // type and value instead of any stored measurement.
                    if (conditionId == Guid.Empty)
                    {
                        condition = Condition.WorstConditions(span.TemperatureNorming, span.TemperatureNormingValue);
                    }
                    else
                    {
                        var cond = _db.MeteringConditions.FirstOrDefault(x => x.Id == conditionId);
                        if (cond == null)
                        {
                            return Error($"Не удалось загрузить начальные условия Id={conditionId}");
                        }
                        // Ice weight and wall are zeroed for measured conditions, as in the
                        // non-default branch of GetSpanModelContractRange. Tension, wire
                        // temperature, wind and overheating come from the stored row, and no
                        // measured points are passed on.
                        condition = new Condition
                        {
                            AirTemperature = cond.AirTemperature,
                            Sigm0 = cond.TensionWire,
                            SpecificWeightIce = 0,
                            WallIce = 0,
                            WindDirection = cond.WindDirection,
                            TheCurent = cond.Curent,
                            WindSpeed = cond.WindSpeed,
                            WireTemperature = cond.WireTemperature,
                            DateCreate = cond.DateMetering,
                            LocalOverheating = cond.LocalOverheating,
                            PointsBuildingSpan = new List<IPointMeasuring>()
                        };
                        // The pollution guide id is mapped to ETypeAir. An id matching none of the
                        // four leaves TypeAirPolution at its default value.
                        if (cond.TypeAirPolutionId == GuideHelper.TypeAir.Dirty)
                        {
                            condition.TypeAirPolution = ETypeAir.Dirty;
                        }
                        else if (cond.TypeAirPolutionId == GuideHelper.TypeAir.Sunny)
                        {
                            condition.TypeAirPolution = ETypeAir.Sunny;
                        }
                        else if (cond.TypeAirPolutionId == GuideHelper.TypeAir.Polluted)
                        {
                            condition.TypeAirPolution = ETypeAir.Polluted;
                        }
                        else if (cond.TypeAirPolutionId == GuideHelper.TypeAir.NotInclude)
                        {
                            condition.TypeAirPolution = ETypeAir.NotInclude;
                        }
                    }
                }

                // The target wire temperature may not be below the air temperature of the chosen
                // condition, which is the explicit one or else the span's own. For example, 20
                // against an air temperature of 25 is rejected, while equal values pass.
                if (temperature < (condition ?? span.Condition).AirTemperature)
                {
                    return Error($"Заданная температура провода {temperature} меньше температуры воздуха {(condition ?? span.Condition).AirTemperature} расчётных условий");
                }
                // The overload duration must be at least 1, so 0 or 0.5 is treated as not set.
                if (time < 1)
                {
                    return Error($"Не задано расчётное время перегруза");
                }
                var model = api.CalculateSpanOverloadCurrent(span, time, temperature, condition);
                return Success(model);
            }
            catch (Exception e)
            {
                return Error(e);
            }
        }

        /// <summary>
        /// Builds the line contract from stored meterings, runs CalculateOverloadLine for the given
        /// wire temperature, and returns the _viewOverloadLineCalc partial. The result is cached
        /// only when UserProvider exists.
        /// </summary>
        public ActionResult GetViewOverloadCalcLine(Guid lineId, float wireTemperature)
        {
            try
            {
                var user = GetCurrentUser();
                if (user == null)
                {
                    throw new Exception("Не определен текущий пользователь");
                }
                var logger = new LoggerCalculateHelper<MVLContext>(user.GetUserName(), user.Dc.Name, SYVIRO.Calculate.Logger.Attributes.ELogLevel.Custom);
                logger.Level = ELogLevel.Prog_Test;
                var api = new CalculateApiN<LoggerCalculateHelper<MVLContext>>(logger);

                var line = GetModelLineContract(lineId, api, false);
                if (line.IsNull())
                {
                    throw new Exception("Нет данных о линии");

                }
                var calcRes = api.CalculateOverloadLine(line, wireTemperature);
                // Steps are saved before the null check, so they are kept even when the
                // calculation yields no result.
                logger.SaveSteps();
                if (calcRes.IsNull())
                {
                    return Json(RenderPartialViewToString("_LayoutErrorDlg", new ErrorMessage { ErrorInfo = "Не удалось получить результат расчёта" }));
                }
                if (UserProvider.IsNotNull())
                {
                    // The key joins the prefix, the line id and the user id with no separator
                    // between them.
                    _cache.Set("CalculateOverloadLine" + lineId.ToString() + UserProvider.GetUserID.ToString(), calcRes);
                }
                // The partial's model is only the calculation result, so the line id travels
                // through ViewData.
                ViewData["LineId"] = lineId;
                return Success(RenderPartialViewToString("_viewOverloadLineCalc", calcRes));
            }
            catch (Exception e)
            {
                // The error is logged synchronously. When an inner exception exists, its message
                // replaces the outer one, which shows the original error from wrappers such as the
                // AggregateException that GetRelief(...).Result produces.
                Logger.AddLogAsync(e).GetAwaiter().GetResult();
                string msg = e.Message;
                if (e.InnerException != null)
                {
                    msg = e.InnerException.Message;
                }
                return Error(RenderPartialViewToString("_LayoutErrorDlg", new ErrorMessage { ErrorInfo = msg }));
            }
        }

        /// <summary>
        /// Определяет точки провода пролета и расстояния до земли
        /// </summary>
        public ActionResult GetPointsWire(Guid spanId, bool isUseAltitude, float? tempWire, string typeGr, bool isRecalcParam, float? airTemperature = null, float? current = null)
        {
            try
            {
                var user = GetCurrentUser();
                if (user.IsNull())
                {
                    return Error("Не обнаружен пользователь");
                }
                var logger = new LoggerCalculateHelper<MVLContext>(user.GetUserName(), user.Dc.Name, SYVIRO.Calculate.Logger.Attributes.ELogLevel.Custom);
                logger.Level = ELogLevel.Prog_Test;
                var api = new CalculateApiN<LoggerCalculateHelper<MVLContext>>(logger);
                // The contract keeps the stored current and wire temperature (tWire is null), and
                // the builder's isUseAltitude argument is set to true.
                var span = GetModelContract(spanId, api, null, true);

                float? airT = null;
                float? cur = null;
                bool defCond = true;
                // typeGr selects the condition source. 'source' keeps the stored values and passes
                // defCond true, while 'ddtn' and 'adtn' pass the caller's airTemperature and
                // current with defCond false. Any other string behaves like 'source' because null,
                // null and true are already the starting values.
                if (typeGr == "source")
                {
                    airT = null;
                    cur = null;
                    defCond = true;
                }
                else if (typeGr == "ddtn" || typeGr == "adtn")
                {
                    airT = airTemperature;
                    cur = current;
                    defCond = false;
                }

                var pointsWire = api.GetWirePoints(span, airT, cur, defCond);    
                logger.SaveSteps();
                // The result is copied into an anonymous object, so the JSON keys are exactly
                // these camelCase names.
                return Success(new
                {
                    points = pointsWire.Points,
                    midPointTeoreticWire = pointsWire.MidPointTeoreticWire,
                    midPointWire = pointsWire.MidPointWire,
                    midEarthPoint = pointsWire.MidEarthPoint,
                    lengthToEarth = pointsWire.LengthToEarth,
                    minPointWire = pointsWire.MinPointWire,
                    minPointEarth = pointsWire.MinPointEarth,
                    minLengthToEarth = pointsWire.MinLengthToEarth,
                    barriers = pointsWire.DistancesOfBarrier
                });
            }
            catch (SYVIRO.Calculate.Exceptions.InvalidModelCalculationException ex)
            {
                // Calculation-model errors are returned without logging, using the wrapped
                // exception when there is one; every other exception is logged first.
                if (ex.InnerException != null)
                {
                    return Error(ex.InnerException);
                }
                return Error(ex);
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e).GetAwaiter().GetResult();
                if (e.InnerException != null)
                {
                    return Error(e.InnerException);
                }
                return Error(e);
            }
        }

        /// <summary>
        /// Recalculates wire temperature and tension for one metering record and writes both back
        /// to it. The user is loaded from the claims id together with its Dc, because the logger
        /// needs the Dc name.
        /// </summary>
        public ActionResult GetMetetringParam(Guid meteringId, bool withTempWire = true)
        {
            try
            {
                var userID = User.GetUserId().ToGuid();
                if (userID.IsEmpty())
                {
                    return Error("Не обнаружен пользователь");
                }
                var user = _db.Users.AsNoTracking().Include(x => x.Dc).FirstOrDefault(x => x.Id == userID);
                // Loaded without AsNoTracking, unlike the other queries here, so the assignments
                // below are picked up by SaveChanges.
                var meteringCondition = _db.MeteringConditions.Include(x => x.Span).FirstOrDefault(x => x.Id == meteringId);
                if (meteringCondition.IsNull())
                {
                    return Error("Не найдены начальные условия для расчёта");
                }
                // The span's temperature norming value is required, so this check runs before any
                // api object is built.
                if (meteringCondition.Span.TemperatureNormingValue.IsNull())
                {
                    return Error("Поле 'Температура окружающего воздуха для определения допустимого габарита, °С' не заполнено");
                }

                var logger = new LoggerCalculateHelper<MVLContext>(user.GetUserName(), user.Dc.Name, SYVIRO.Calculate.Logger.Attributes.ELogLevel.Custom);
                logger.Level = ELogLevel.Prog_Test;
                var api = new CalculateApiN<LoggerCalculateHelper<MVLContext>>(logger);

                // tWire: 0 puts 0 into the condition's wire temperature. With withTempWire true
                // that value is replaced below. Otherwise tension is calculated for a wire at 0,
                // and 0 is stored.
                var span = GetModelContract(meteringCondition.SpanId, api, tWire: 0);

                if (span == null)
                {
                    throw new Exception("Расчёт не удался, проверьте начальные условия");
                }
                
                if (span.Condition.PointsBuildingSpan.Count > 1)
                {
                    var pzav = api.CalculateMiddlePoint(span);
                    span.Condition.PointsBuildingSpan = new List<IPointMeasuring>() { pzav };
                }
                if (withTempWire)
                {
                    // Wire temperature is derived from the air temperature by
                    // SetupTemperatureWire, with 0.096 as the last argument, and rounded to two
                    // decimals; for example, 31.4768 becomes 31.48.
                    var tempW = (System.Math.Round(api.SetupTemperatureWire(span.Condition.AirTemperature, span, null, 0.096f), 2)).ToFloat(0);
                    span.Condition.WireTemperature = tempW.Round(2);
                }

                var tens = api.GetTensionWire(span.Condition.WireTemperature, span);

                // A null tension is stored as 0. Any other value is rounded to five decimals, so
                // 4.1234567 becomes 4.12346.
                meteringCondition.TensionWire = tens != null ? ((float)System.Math.Round(tens.Value, 5)).ToFloat(0) : 0.0f;
                meteringCondition.WireTemperature = span.Condition.WireTemperature;
                // Persists TensionWire and WireTemperature on the tracked row; the response echoes
                // the stored values.
                _db.SaveChanges();
                return Success(new
                {
                    MeteringId = meteringId,
                    WireTemperature = meteringCondition.WireTemperature,
                    TensWire = meteringCondition.TensionWire
                });
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    return Error(e.InnerException);
                }
                return Error(e);
            }
        }

        /// <summary>
        /// Получить результат расчёта пролёта
        /// </summary>
        public SpanCalcView GetCalculatedSpan(Guid spanId, bool isUsedAltitude, SYVIRO.Models.ApplicationUser user = null)
        {
            // Falls back to the current user when none is passed. Without any user the method
            // returns null, which GetViewCalculateSpan turns into an error dialog.
            if (user == null)
            {
                user = GetCurrentUser();
                if (user == null)
                {
                    return null;
                }
            }
            var logger = new LoggerCalculateHelper<MVLContext>(user.GetUserName(), user.Dc.Name, SYVIRO.Calculate.Logger.Attributes.ELogLevel.Custom);
            logger.Level = ELogLevel.Prog_Test;
            var api = new CalculateApiN<LoggerCalculateHelper<MVLContext>>(logger);
            var span = GetModelContract(spanId, api);
            // The raw result and the contract both go to GetResultSpanModel. No preloaded list is
            // passed, so it queries the pollution type name itself.
            var calcSpan = api.CalculateSpan(span);
            var viewResSpan = GetResultSpanModel(calcSpan, span);
            if (User.FindFirst(ClaimTypes.NameIdentifier).Value.IsNotNull())
            {
                // The view is cached under the span id followed by the NameIdentifier claim value,
                // with no separator.
                _cache.Set(spanId.ToString() + User.FindFirst(ClaimTypes.NameIdentifier).Value, viewResSpan);
            }
            return viewResSpan;
        }

        /// <summary>
        /// Токовая нагрузка пролётов при условиях расчёта - для отчёта Excel/GetCurrentReport (ключ scId + пользователь)
        /// </summary>
        private Guid CacheSourceConditions(IEnumerable<SpanCalcView> spans)
        {
            // A fresh Guid per call gives every rendered view its own entry. The key appends the
            // user id, and the bare Guid is returned for the caller to put into ViewData.
            var scId = Guid.NewGuid();
            // Each span id maps to a single-element array. Imd and Imdd are divided by CountWire
            // to give per-wire values; for example, Imd 800 with CountWire 2 stores 400. Two views
            // with the same span id make ToDictionary throw ArgumentException.
            _cache.Set(scId.ToString() + UserProvider.GetUserID.ToString(), spans.ToDictionary(x => x.ID, x => new[] { new ResultSourceCondition
            {
                SpanId = x.ID,
                AirTemperature = x.BaseSpan.Condition.AirTemperature,
                WindSpeed = x.BaseSpan.Condition.WindSpeed,
                I = x.BaseSpan.Condition.TheCurent,
                WireTemperature = x.Tpro,
                Imd = x.Imd / x.BaseSpan.CountWire,
                Imdd = x.Imdd / x.BaseSpan.CountWire
            } }));
            return scId;
        }

        /// <summary>
        /// Calculates every span of a line and returns the line result with one SpanCalcView per
        /// calculated span. Exceptions are logged and rethrown to the caller.
        /// </summary>
        public LineCalcView GetCalculatedLine(Guid lineId, bool isUsedAltitude)
        {
            try
            {
                // Only the span ids are used from this entity, so just Spans is included.
                Line spanLine = _db.Lines.Include(s => s.Spans).FirstOrDefault(x => x.Id == lineId);
                IList<ISpan> calcRes = new List<ISpan>();
                var user = GetCurrentUser();
                if (user == null)
                {
                    return null;
                }
                var logger = new LoggerCalculateHelper<MVLContext>(user.GetUserName(), user.Dc.Name, SYVIRO.Calculate.Logger.Attributes.ELogLevel.Custom);
                logger.Level = ELogLevel.Prog_Test;
                var api = new CalculateApiN<LoggerCalculateHelper<MVLContext>>(logger);

                // Spans without a metering flagged Using are skipped by the loader, so calcRes may
                // hold fewer spans than the line has.
                calcRes = GetSpanModelContractRange(spanLine.Spans.Select(x => x.Id), api);
                List<TypeAirPolution> typesAirPolution = null;
                
                var line = api.CalculateLine(calcRes);
                LineCalcView view = new LineCalcView(line, calcRes);

                // Pollution types are read once and shared by every GetResultSpanModel call
                // instead of being queried once per span.
                if (line.Spans.Count() > 0)
                {
                    typesAirPolution = _db.TypeAirPolutions.AsNoTracking().ToList();
                }
                foreach (var span in line.Spans)
                {
                    // Each calculated span is paired with its contract by ID, which supplies its
                    // conditions for the view.
                    view.SpanCalcViews.Add(GetResultSpanModel(span, calcRes.FirstOrDefault(x => x.ID == span.ID), typesAirPolution));
                }
                logger.SaveSteps();
                return view;
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e).GetAwaiter().GetResult();
                throw e;
            }
        }

        /// <summary>
        /// Builds the line contract from stored meterings and returns the view from CalculateLineEx
        /// directly; errors are logged and rethrown.
        /// </summary>
        public LineCalcViewEx GetCalculatedLineEx(Guid lineId)
        {
            try
            {
                IList<ISpan> calcRes = new List<ISpan>();
                var user = GetCurrentUser();
                if (user == null)
                {
                    throw new Exception("Не определен текущий пользователь");
                }
                var logger = new LoggerCalculateHelper<MVLContext>(user.GetUserName(), user.Dc.Name, SYVIRO.Calculate.Logger.Attributes.ELogLevel.Custom);
                logger.Level = ELogLevel.Prog_Test;
                var api = new CalculateApiN<LoggerCalculateHelper<MVLContext>>(logger);

                var line = GetModelLineContract(lineId, api, false);
                if (line.IsNull())
                {
                    throw new Exception("Нет данных о линии");
                }
                LineCalcViewEx view = api.CalculateLineEx(line);
                logger.SaveSteps();
                return view;
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e).GetAwaiter().GetResult();
                throw e;
            }
        }

        /// <summary>
        /// Получить результат расчёта токов протекающих по оборудованию для группы линий электропередачи
        /// </summary>
        public TerminalCalcView[] GetCalculatedGrLine(Guid[] lineIds, bool isUsedAltitude = true)
        {
            // Calculates terminal-equipment currents for several lines. All TerminalCalcView
            // entries are flattened into one array in the order of lineIds, and within each line
            // in the order CalculateTerminals returns them.
            try
            {
                var user = GetCurrentUser();
                if (user == null)
                {
                    return null;
                }
                var logger = new LoggerCalculateHelper<MVLContext>(user.GetUserName(), user.Dc.Name, SYVIRO.Calculate.Logger.Attributes.ELogLevel.Custom);
                logger.Level = ELogLevel.Prog_Test;
                var api = new CalculateApiN<LoggerCalculateHelper<MVLContext>>(logger);

                IList<ILine> lines = new List<ILine>();
                IList<Line> mLines = new List<Line>();

                // mLines and lines are filled in step, so index i in both refers to the same line
                // id; currentId depends on that pairing below.
                foreach (var lineId in lineIds)
                {
                    mLines.Add(_db.Lines.AsNoTracking().FirstOrDefault(x => x.Id == lineId));
                    lines.Add(GetModelLineContract(lineId, api, isDefaultCondition: true));
                }
                var res = new List<SYVIRO.Models.CalcViewModels.TerminalCalcView>();
                int currentId = 0;
                foreach (var line in lines)
                {
                    res.AddRange(CalculateTerminals(api, mLines[currentId], line));
                    currentId++;
                }
                logger.SaveSteps();
                return res.ToArray();
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e).GetAwaiter().GetResult();
                throw e;
            }
        }

        /// <summary>
        /// Converts the intermediate-result tree depth first, keeping sibling order. Each subresult
        /// becomes a node whose value is formatted with its own format string and whose children
        /// are built by the same method. A subresult with an empty Subresults list becomes a leaf.
        /// </summary>
        private List<CalcIntermediateTreeNode> ConstructInterResults(CalcIntermediate result)
        {
            var nodes = new List<CalcIntermediateTreeNode>();
            foreach(var r in result.Subresults)
            {
                var node = new CalcIntermediateTreeNode {
                    Text = r.Name,
                    Type = "intres",
                    Data = new CalcIntermediateTreeNodeData
                    {
                        Value = r.Value.ToString(r.Format),
                        Description = r.Info
                    },
                    Children = ConstructInterResults(r).ToList()
                };
                nodes.Add(node);
            }
            return nodes;
        }

        public ActionResult GetViewCalculateSpan(Guid spanId, bool isUsedAltitude, float tempWire)
        {
            try
            {
                SpanCalcView resView = GetCalculatedSpan(spanId, isUsedAltitude);
                if (resView.IsNull())
                {
                    return Error(RenderPartialViewToString("_LayoutErrorDlg", new ErrorMessage
                    {
                        ErrorInfo = "Не удалось получить данные о пролете для расчёта"
                    }));
                }
                var intermediateResults = ConstructInterResults(resView.InterResults);

                ViewData["TempWire"] = tempWire;
                ViewData["UsedAltitude"] = isUsedAltitude;
                // ScId is the key of the cached source conditions for this single span.
                ViewData["ScId"] = CacheSourceConditions(new[] { resView });
                // The node tree goes out as the second payload next to the HTML.
                return Success(RenderPartialViewToString("_viewSpanCalc", resView), intermediateResults);
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e).GetAwaiter().GetResult();

                string msg = e.Message;
                if (e.InnerException != null)
                {
                    msg = e.InnerException.Message;
                }
                return Error(RenderPartialViewToString("_LayoutErrorDlg", new ErrorMessage
                {
                    ErrorInfo = msg
                }));
            }
        }

        /// <summary>
        /// Calculates a whole line, rounds display values, caches the view for the user, and
        /// returns the _viewLineCalc partial with its cache ids in ViewData.
        /// </summary>
        public ActionResult GetViewCalculateLine(Guid lineId, bool isUsedAltitude)
        {
            try
            {
                LineCalcView resView = GetCalculatedLine(lineId, isUsedAltitude);
                if (resView.IsNull())
                {
                    return Json(RenderPartialViewToString("_LayoutErrorDlg", new ErrorMessage
                    {
                        ErrorInfo = "Не удалось получить данные о линии"
                    }));
                }
                foreach (var span in resView.SpanCalcViews)
                {
                    // Imdd is rounded to one decimal through a format-and-parse round trip, so
                    // 123.456 becomes "123.5" and then 123.5. Both steps use the current culture,
                    // so the decimal separator matches.
                    span.Imdd = float.Parse(span.Imdd.ToString("0.0"));
                    span.Tpro = (float)System.Math.Round(span.Tpro, 1);
                }
                // Rounding happens before both caching steps, so the cached view and the per-wire
                // Imdd from CacheSourceConditions hold the rounded values.
                if (UserProvider.IsNotNull())
                {
                    _cache.Set(lineId.ToString() + UserProvider.GetUserID.ToString(), resView);
                }
                ViewData["ScId"] = CacheSourceConditions(resView.SpanCalcViews);
                ViewData["LineId"] = lineId;
                ViewData["UsedAltitude"] = isUsedAltitude;
                return Success(RenderPartialViewToString("_viewLineCalc", resView));
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e).GetAwaiter().GetResult();

                string msg = e.Message;
                if (e.InnerException != null)
                {
                    msg = e.InnerException.Message;
                }
                return Error(RenderPartialViewToString("_LayoutErrorDlg", new ErrorMessage
                {
                    ErrorInfo = msg
                }));
            }
        }

        /// <summary>
        /// Same flow as GetViewCalculateLine for the extended line calculation, cached under the
        /// GetCalculatedLineEx prefix.
        /// </summary>
        public ActionResult GetViewCalculateLineEx(Guid lineId)
        {
            try
            {
                LineCalcViewEx resView = GetCalculatedLineEx(lineId);
                if (resView.IsNull())
                {
                    return Json(RenderPartialViewToString("_LayoutErrorDlg", new ErrorMessage
                    {
                        ErrorInfo = "Не удалось получить данные о линии"
                    }));
                }
                if (UserProvider.IsNotNull())
                {
                    _cache.Set("GetCalculatedLineEx" + lineId.ToString() + UserProvider.GetUserID.ToString(), resView);
                }
                ViewData["LineId"] = lineId;

                return Success(RenderPartialViewToString("_viewLineCalcEx", resView));
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e).GetAwaiter().GetResult();

                string msg = e.Message;
                if (e.InnerException != null)
                {
                    msg = e.InnerException.Message;
                }
                return Error(RenderPartialViewToString("_LayoutErrorDlg", new ErrorMessage
                {
                    ErrorInfo = msg
                }));
            }
        }

        /// <summary>
        /// Runs the Dtn line calculation for the whole line or, when spanId is a non-empty Guid,
        /// for that span alone.
        /// </summary>
        public ActionResult GetViewCalcLineDtn(Guid lineId, Guid? spanId)
        {
            try
            {
                var user = GetCurrentUser();
                if (user == null)
                {
                    throw new Exception("Не определен текущий пользователь");
                }
                var logger = new LoggerCalculateHelper<MVLContext>(user.GetUserName(), user.Dc.Name, SYVIRO.Calculate.Logger.Attributes.ELogLevel.Custom);
                logger.Level = ELogLevel.Prog_Test;
                var api = new CalculateApiN<LoggerCalculateHelper<MVLContext>>(logger);

                // Null and Guid.Empty both leave spanIds null, which makes GetModelLineContract
                // take every span of the line.
                List<Guid> spanIds = null;
                if (spanId.HasValue)
                {
                    if (spanId != Guid.Empty)
                    {
                        spanIds = new List<Guid>(1) { spanId.Value };
                    }
                }
                var line = GetModelLineContract(lineId, api, false, spanIds);
                if (line.IsNull())
                {
                    throw new Exception("Нет данных о линии");
                }
                var calcRes = api.CalculateLineDtn(line);
                // SaveSteps is awaited here, so the request blocks until the steps are stored.
                logger.SaveSteps().GetAwaiter().GetResult();
                if (UserProvider.IsNotNull())
                {
                    // The key includes the span id or Guid.Empty, so whole-line and single-span
                    // results for the same line and user are cached apart.
                    _cache.Set("GetViewCalcLineDtn_" + lineId.ToString() + "_" + (spanId ?? Guid.Empty).ToString() + "_" + UserProvider.GetUserID.ToString(), calcRes);
                }
                ViewData["LineId"] = lineId;
                ViewData["SpanId"] = spanId;
                return Success(RenderPartialViewToString("_viewLineDtnCalc", calcRes));
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e).GetAwaiter().GetResult();

                string msg = e.Message;
                if (e.InnerException != null)
                {
                    msg = e.InnerException.Message;
                }
                return Error(RenderPartialViewToString("_LayoutErrorDlg", new ErrorMessage
                {
                    ErrorInfo = msg
                }));
            }
        }

     
        /// <summary>
        /// Runs the Dtn wire calculation for one wire or, when wireId is null, for every wire in
        /// the table.
        /// </summary>
        public ActionResult GetViewCalculateWireDtn(Guid? wireId)
        {
            try
            {
                var user = GetCurrentUser();
                if (user == null)
                {
                    throw new Exception("Не определен текущий пользователь");
                }
                var logger = new LoggerCalculateHelper<MVLContext>(user.GetUserName(), user.Dc.Name, SYVIRO.Calculate.Logger.Attributes.ELogLevel.Custom);
                logger.Level = ELogLevel.Prog_Test;
                var api = new CalculateApiN<LoggerCalculateHelper<MVLContext>>(logger);
                List<IWire> wires = new List<IWire>();
                // AsEnumerable switches to in-memory LINQ, so the wireId filter runs over rows
                // already read rather than inside the SQL query.
                var filteredWires = _db.Wires.AsEnumerable();
                if (wireId.HasValue)
                {
                    filteredWires = filteredWires.Where(x => x.Id == wireId);
                }
                foreach (var w in filteredWires) {
                    wires.Add(new Models.ContractModels.WireContract(w));
                }
                var calcRes = api.CalculateWireDtn(wires);
                logger.SaveSteps().GetAwaiter().GetResult();
                if (UserProvider.IsNotNull())
                {
                    // A null wireId is keyed as Guid.Empty, which gives the all-wires result its
                    // own cache entry.
                    _cache.Set("GetCalculatedWireDtn_" + (wireId ?? Guid.Empty).ToString() + "_" + UserProvider.GetUserID.ToString(), calcRes);
                }
                ViewData["WireId"] = wireId ?? Guid.Empty;
                return Success(RenderPartialViewToString("_viewWireDtnCalc", calcRes));
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e).GetAwaiter().GetResult();

                string msg = e.Message;
                if (e.InnerException != null)
                {
                    msg = e.InnerException.Message;
                }
                return Error(RenderPartialViewToString("_LayoutErrorDlg", new ErrorMessage
                {
                    ErrorInfo = msg
                }));
            }
        }

		/// <summary>
		/// Selects lines by wire, voltage class and Dc filters, calculates terminal currents for
		/// all of them, and renders one of three report layouts.
		/// </summary>
		public ActionResult GetViewCalculateGrLine(Guid[] wireIds, Guid[] voltageIds, Guid[] dcIds, string typeReport = "full")
		{
            if (wireIds == null)
            {
                wireIds = new Guid[] { };
            }
            if (voltageIds == null)
            {
                voltageIds = new Guid[] { };
            }
            if (dcIds == null)
            {
                dcIds = new Guid[] { };
            }
            // Null filters count as empty. At least one must be non-empty, because with all three
            // empty every condition below is true and every line would match.
            if (wireIds.Length == 0 && voltageIds.Length == 0 && dcIds.Length == 0)
            {
                return Error("Не указаны фильтры для расчёта");
            }
			try
			{
                IDictionary<int, IDictionary<int, int>> rows = new Dictionary<int, IDictionary<int, int>>();
                // Each non-empty filter must hold, and an empty one is skipped. A line passes the
                // wire filter when any span uses a listed wire, the Dc filter when any Dc link has
                // a listed DcID, and the voltage filter when it has a span and a listed voltage
                // class. For example, wireIds [W] with voltageIds [V] keeps lines that have a span
                // on W and voltage class V.
                Guid[] lineIds = _db.Lines.AsNoTracking().Where(x => (wireIds.Length > 0 ? x.Spans.Any(spWire => wireIds.Any(w => w == spWire.WireId)) : true)
                    && (dcIds.Length > 0 ? x.Dcs.Any(dc => dcIds.Any(d => d == dc.DcID)) : true)
                    && (voltageIds.Length > 0 ? x.Spans.Any() && voltageIds.Any(v => v == x.VoltageClassId) : true))
                    .Select(x=>x.Id).ToArray();

                var resTerms = GetCalculatedGrLine(lineIds);
                if (resTerms.IsNull())
                {
                    return Json(RenderPartialViewToString("_LayoutErrorDlg", new ErrorMessage
                    {
                        ErrorInfo = "Не удалось расчитать токи по группе линий"
                    }));
                }
                // Rows and minimum values for the Min45 temperature are dropped before rendering
                // and caching, so this report omits them.
                foreach (var r in resTerms)
                {
                    r.Rows = r.Rows.Where(row => row.Temperature != ETemperatureTerminal.Min45).ToList();
                    r.MinValues = r.MinValues.Where(row => row.Temperature != ETemperatureTerminal.Min45).ToList();
                }
                // Maps each result's index in the array to its table row counts, which are passed
                // to the view.
                for (int i = 0; i < resTerms.Length; i++)
                {
                    rows.Add(i, resTerms[i].TableRowsCount);
                }
                ViewData["rows"] = rows;
                ViewData["withCaption"] = true;
                if (UserProvider.IsNotNull())
                {
                    // Both entries are keyed by the first result's ID, which is the first line's
                    // id. An empty result array makes resTerms[0] throw.
                    _cache.Set(resTerms[0].ID.ToString() ?? "", resTerms.ToArray());
                    _cache.Set("rows_" + resTerms[0].ID.ToString(), rows);
                }
                var builder = new StringBuilder();
                // 'both', 'short' and 'full' or null each pick a partial. Any other value leaves
                // the builder empty, and an empty string is returned as success.
                if (typeReport == "both")
                {
                    builder.Append(RenderPartialViewToString("_viewBothTerminalEquipmentCalc", resTerms.ToArray()));
                }
                else if (typeReport == "short")
                {
                    builder.Append(RenderPartialViewToString("_viewShortTerminalEquipmentCalc", resTerms.ToArray()));
                }
                else if (typeReport == "full" || typeReport == null)
                {
                    builder.Append(RenderPartialViewToString("_viewTerminalEquipmentCalc", resTerms.ToArray()));
                }
                return Success(builder.ToString());
            }
			catch (Exception e)
			{
                Logger.AddLogAsync(e).GetAwaiter().GetResult();

                string msg = e.Message;
                if (e.InnerException != null)
                {
                    msg = e.InnerException.Message;
                }
                return Error(RenderPartialViewToString("_LayoutErrorDlg", new ErrorMessage
                {
                    ErrorInfo = msg
                }));
            }
		}

        /// <summary>
        /// Calculates terminal currents for one line and renders the full report; pue switches the
        /// minimum-current mode from Dtn to Admissible.
        /// </summary>
        public ActionResult GetViewTerminalEquipment(Guid lineId, bool pue = false)
        {
            try
            {
                var user = GetCurrentUser();
                if (user == null)
                {
                    return null;
                }
                IDictionary<int, IDictionary<int, int>> rows = new Dictionary<int, IDictionary<int, int>>();
                IList<TerminalCalcView> resTerms = new List<TerminalCalcView>();

                var logger = new LoggerCalculateHelper<MVLContext>(user.GetUserName(), user.Dc.Name, SYVIRO.Calculate.Logger.Attributes.ELogLevel.Custom);
                logger.Level = ELogLevel.Prog_Test;
                var api = new CalculateApiN<LoggerCalculateHelper<MVLContext>>(logger);

                // The entity supplies the id and end names for the report, and the contract
                // supplies the data to calculate.
                var model = _db.Lines.FirstOrDefault(x => x.Id == lineId);
                var line = GetModelLineContract(lineId, api, true);

                if (line.IsNull())
                {
                    return Error(RenderPartialViewToString("_LayoutErrorDlg", new ErrorMessage { ErrorInfo = "Нет данных о линии" }));
                }
                
                SYVIRO.Calculate.Enums.ECalculateMinCurrentMode mode = SYVIRO.Calculate.Enums.ECalculateMinCurrentMode.Dtn;
                if (pue)
                {
                    mode = SYVIRO.Calculate.Enums.ECalculateMinCurrentMode.Admissible;
                }
                resTerms = CalculateTerminals(api, model, line, mode);

                foreach (var r in resTerms)
                {
                    r.Rows = r.Rows.Where(row => row.Temperature != ETemperatureTerminal.Min45).ToList();
                    r.MinValues = r.MinValues.Where(row => row.Temperature != ETemperatureTerminal.Min45).ToList();
                }
                if (resTerms.Count == 0) {
                    return Error(RenderPartialViewToString("_LayoutErrorDlg", new ErrorMessage { ErrorInfo = "Не удалось сформировать отчет по оборудованию" }));
                }
                for (int i = 0; i < resTerms.Count; i++)
                {
                    rows.Add(i, resTerms[i].TableRowsCount);
                }
                logger.SaveSteps();
                ViewData["rows"] = rows;
                ViewData["withCaption"] = true;

                // A new Guid keys this rendering's cache entries.
                var idGuid = Guid.NewGuid();
                
                if (UserProvider.IsNotNull())
                {
                    _cache.Set(idGuid.ToString() ?? "", resTerms.ToArray());
                    _cache.Set("rows_" + idGuid.ToString(), rows);
                }

                // Every result gets the cache Guid as its ID, so the rendered report carries the
                // key. The cached array holds these same objects, so the cached entries carry it
                // too.
                foreach (var term in resTerms)
                {
                    term.ID = idGuid;
                }
                return Success(RenderPartialViewToString("_viewTerminalEquipmentCalc", resTerms.ToArray()));
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e);
                string msg = e.Message;
                if (e.InnerException != null)
                {
                    msg = e.InnerException.Message;
                }
                return Error(RenderPartialViewToString("_LayoutErrorDlg", new ErrorMessage { ErrorInfo = msg }));
            }
        }

        public ActionResult GetViewTerminalEquipmentBySpan(Guid lineId, Guid? spanId = null, string typeReport = null, bool pue = false)
        {
            return GetViewTerminalEquipment(lineId, pue);
        }

        /// <summary>
        /// Returns only the minimum-current rows of the base variant of a line, optionally limited
        /// to one span. calcMode is cast straight to ECalculateMinCurrentMode, so any integer is
        /// accepted, including values with no named member.
        /// </summary>
        public ActionResult GetMinCurrents(Guid lineId, Guid? spanId = null, int calcMode = 0)
        {
            try
            {
                var user = GetCurrentUser();
                if (user == null)
                {
                    return null;
                }
                var logger = new LoggerCalculateHelper<MVLContext>(user.GetUserName(), user.Dc.Name, SYVIRO.Calculate.Logger.Attributes.ELogLevel.Custom);
                logger.Level = ELogLevel.Prog_Test;
                var api = new CalculateApiN<LoggerCalculateHelper<MVLContext>>(logger);

                var model = _db.Lines.FirstOrDefault(x => x.Id == lineId);
                var line = GetModelLineContract(lineId, api, false, spanId.HasValue ? new Guid[] { spanId.Value } : null);

                if (line.IsNull())
                {
                    return Error("Не найдена линия");
                }

                // Emptying the terminal list keeps every equipment entry out of merging and
                // calculation. The repair variants are still produced from the line's connection
                // scheme.
                line.Terminals.Clear();
                IList<TerminalCalcView> resTerms = CalculateTerminals(api, model, line, (SYVIRO.Calculate.Enums.ECalculateMinCurrentMode)calcMode);
                if (resTerms.Count == 0)
                {
                    return Error("Не удалось посчитать минимальные токи");
                }
                logger.SaveSteps();
                // Index 0 is the base variant, because CalculateTerminals adds it before any
                // repair variant.
                return Success(resTerms[0].MinValues.ToArray());
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e);
                if (e.InnerException != null)
                {
                    return Error(e.InnerException);
                }
                return Error(e.Message);
            }
        }

        /// <summary>
        /// Wraps one span for the range loader. When the span has no metering flagged Using the
        /// loader returns an empty list, and the [0] index throws ArgumentOutOfRangeException.
        /// </summary>
        private Models.ContractModels.SpanContract GetModelContract(Span span, CalculateApiN<LoggerCalculateHelper<MVLContext>> api, float? tWire = null,
            bool isUseAltitude = true, bool isDefaultCondition = false, float? airTemperature = null, float? current = null)
        {
            var spans = new List<Span>() { span };
            var spanContracts = GetSpanModelContractRange(spans, api, tWire, isUseAltitude, isDefaultCondition, airTemperature, current);
            return spanContracts[0] as Models.ContractModels.SpanContract;
        }

        /// <summary>
        /// Turns entity spans into SpanContract objects for CalculateApiN. For each span it picks
        /// the metering flagged Using and builds a Condition with optional current and
        /// wire-temperature overrides. It then copies the measured points, resolves the barrier and
        /// ground norms, gathers the relief profile and adjusts the barriers. Errors are logged and
        /// rethrown.
        /// </summary>
        private IList<ISpan> GetSpanModelContractRange(IEnumerable<Span> spans, CalculateApiN<LoggerCalculateHelper<MVLContext>> api, float? tWire = null,
            bool isUseAltitude = true, bool isDefaultCondition = false, float? airTemperature = null, float? current = null)
        {
            try
            {
                isDefaultCondition = false;
                airTemperature = null;
                var spanContracts = new List<ISpan>();
                // Both allowable-distance tables are read once and matched in memory for every
                // span and barrier.
                var allowableBarriers = _db.AllowableDistanceBarriers.AsNoTracking().ToList();
                var allowableGrounds = _db.AllowableDistanceGrounds.AsNoTracking().ToList();
                foreach (var span in spans)
                {
                    // Only the first metering flagged Using is taken. A span without one is
                    // skipped rather than failing the whole range.
                    var metering = span.MeteringConditions.FirstOrDefault(x => x.Using);
                    Condition condition = null;
                    if (metering.IsNull())
                    {
                        continue;
                    }
                    // A non-null current or tWire argument replaces the stored value for every
                    // span in the call.
                    float? theCurrent = current;
                    if (!theCurrent.HasValue)
                    {
                        theCurrent = metering.Curent;
                    }
                    float? wireTemperature = tWire;
                    if (!tWire.HasValue)
                    {
                        wireTemperature = metering.WireTemperature;
                    }
                    if (isDefaultCondition)
                    {
                        if (!airTemperature.HasValue)
                        {
                            airTemperature = 25f;
                        }
                        condition = new Condition
                        {
                            AirTemperature = airTemperature.Value,
                            TypeAirPolution = ETypeAir.Sunny,
                            Sigm0 = metering.TensionWire,
                            SpecificWeightIce = airTemperature.Value < 5f ? 0.9f : 0f,
                            WallIce = airTemperature.Value < 5f ? _coeffRegionIce[span.IndexAreaIce.ToInt(0)] : 0f,
                            WindDirection = 90f,
                            TheCurent = theCurrent.Value,
                            WindSpeed = 0.6f,
                            WireTemperature = wireTemperature.Value,
                            DateCreate = metering.DateMetering,
                            LocalOverheating = null,
                            PointsBuildingSpan = new List<IPointMeasuring>()
                        };
                    }
                    else
                    {
                        // Air temperature comes from the metering unless airTemperature holds a
                        // value. Ice is zeroed, and wind, overheating and the date are copied from
                        // the metering.
                        condition = new Condition
                        {
                            AirTemperature = airTemperature.HasValue ? airTemperature.Value : metering.AirTemperature,
                            Sigm0 = metering.TensionWire,
                            SpecificWeightIce = 0,
                            WallIce = 0,
                            WindDirection = metering.WindDirection,
                            TheCurent = theCurrent.Value,
                            WindSpeed = metering.WindSpeed,
                            WireTemperature = wireTemperature.Value,
                            DateCreate = metering.DateMetering,
                            LocalOverheating = metering.LocalOverheating,
                            PointsBuildingSpan = new List<IPointMeasuring>()
                        };
                        // Same guide-id to ETypeAir mapping as in GetOverloadCalcSpan, and an
                        // unknown id keeps the default value.
                        if (metering.TypeAirPolutionId == GuideHelper.TypeAir.Dirty)
                        {
                            condition.TypeAirPolution = ETypeAir.Dirty;
                        }
                        else if (metering.TypeAirPolutionId == GuideHelper.TypeAir.Sunny)
                        {
                            condition.TypeAirPolution = ETypeAir.Sunny;
                        }
                        else if (metering.TypeAirPolutionId == GuideHelper.TypeAir.Polluted)
                        {
                            condition.TypeAirPolution = ETypeAir.Polluted;
                        }
                        else if (metering.TypeAirPolutionId == GuideHelper.TypeAir.NotInclude)
                        {
                            condition.TypeAirPolution = ETypeAir.NotInclude;
                        }
                    }

                    // Measured points are copied first. More than one point is reduced to a single
                    // middle point further down, after the contract exists, because
                    // CalculateMiddlePoint takes the built contract.
                    if (metering.PointBuildingSpans.Count != 0)
                    {
                        foreach (var point in metering.PointBuildingSpans)
                        {
                            condition.PointsBuildingSpan.Add(point);
                        }
                    }

                    ICollection<IBarrier> barriers = new List<IBarrier>();
                    foreach (var barrier in span.Barriers)
                    {
                        var barrierContract = new Models.ContractModels.BarrierContract(barrier);
                        // The norm lookup runs against the preloaded table. A match fills the
                        // allowed distance (0 when Height is null), the current and temperature
                        // norming modes, and the span-length value.
                        var allowable = barrier.GetAllowableDistanceBarrier(allowableBarriers);
                        if (allowable != null)
                        {
                            barrierContract.AllowableDistanceBarrier = allowable.Height.HasValue ? (float)allowable.Height.Value : 0f;
                            barrierContract.CurrentNorming = (EDistanceCurrentNorming)allowable.CurrentNorming;
                            barrierContract.TemperatureNorming = (EDistanceTemperatureNorming)allowable.TemperatureNorming;
                            barrierContract.SpanLengthNormingValue = allowable.SpanLength.HasValue ? Convert.ToSingle(allowable.SpanLength.Value) : (float?)null;
                        }
                        else
                        {
                            // With no matching norm the distance stays null, which keeps a missing
                            // norm distinct from a zero one.
                            barrierContract.AllowableDistanceBarrier = null;
                        }
                        barriers.Add(barrierContract);
                    }
                    // GetRelief is async but contains no await, so it finishes synchronously and
                    // .Result does not wait on other work. Any exception it throws arrives wrapped
                    // in AggregateException, which handlers reading InnerException unwrap.
                    ICollection<IRelief> reliefs = GetRelief(span, isUseAltitude).Result.Select<Relief, IRelief>(x => x).ToArray();

                    // The ground norm is matched by the line's voltage class and the span's
                    // terrain type. Without a match the contract gets 0 distance, default norming
                    // modes and a null span-length value.
                    var ground = allowableGrounds.FirstOrDefault(m => m.VoltageClassId == span.Line.VoltageClassId && m.TypeTerrainId == span.TypeTerrainId);
                    var spanContract = new Models.ContractModels.SpanContract
                    {
                        ID = span.Id,
                        SortNumber = span.SortNumber,
                        AllowableDistanceGround = (float)(ground.IsNull() ? 0d : ground.Height.Value),
                        CurrentNorming = ground.IsNull() ? default(EDistanceCurrentNorming) : (EDistanceCurrentNorming)ground.CurrentNorming,
                        TemperatureNorming = ground.IsNull() ? default(EDistanceTemperatureNorming) : (EDistanceTemperatureNorming)ground.TemperatureNorming,
                        SpanLengthNormingValue = ground.IsNull() || !ground.SpanLength.HasValue ? (float?)null : Convert.ToSingle(ground.SpanLength.Value),
                        TemperatureNormingValue = span.TemperatureNormingValue,
                        HeightSupport1 = span.HeightSupport1,
                        HeightSupport2 = span.HeightSupport2,
                        LengthSpan = span.LengthSpan,
                        Altitude1 = span.Altitude1,
                        Altitude2 = span.Altitude2,
                        NumberSupport1 = span.NumberSupport1,
                        NumberSupport2 = span.NumberSupport2,
                        CountWire = span.CountWire,
                        Phase = span.Phase,
                        IndexAreaDownWind = (EWindRegion)span.IndexAreaDownWind,
                        IndexAreaIce = (EIceRegion)span.IndexAreaIce,
                        GeographicLatitude = span.GeographicLatitude,
                        OrientationSpan = span.OrientationSpan,
                        Wire = new Models.ContractModels.WireContract(span.Wire),
                        Condition = condition,
                        Barriers = barriers,
                        Reliefs = reliefs
                    };

                    // For example, three measured points become one middle point, while zero or
                    // one point is left as is.
                    if (spanContract.Condition.PointsBuildingSpan.Count > 1)
                    {
                        var middlePoint = api.CalculateMiddlePoint(spanContract);
                        spanContract.Condition.PointsBuildingSpan = new List<IPointMeasuring>() { middlePoint };
                    }
                    var barrierMode = ECalculateBarrierMode.Altitude;
                    if (barrierMode == ECalculateBarrierMode.Altitude)
                    {
                        api.AdjustBarriersAltitude(spanContract);
                    }
                    if (spanContract.IsNotNull())
                    {
                        spanContracts.Add(spanContract);
                    }
                }
                return spanContracts;
            }
            catch (Exception e)
            {
                Logger.AddLogAsync(e);
                throw e;
            }
        }

        /// <summary>
        /// Loads one span with everything the range loader reads: the wire with its type, the
        /// meterings with their points, the barriers, the reliefs, and the line for its voltage
        /// class. An unknown id gives null, which fails inside the loader and is logged and
        /// rethrown there.
        /// </summary>
        private Models.ContractModels.SpanContract GetModelContract(Guid spanId, CalculateApiN<LoggerCalculateHelper<MVLContext>> api, float? tWire = null,
            bool isUseAltitude = true, bool isDefaultCondition = false, float? airTemperature = null, float? current = null)
        {
            var span = _db.Spans.AsNoTracking()
                .Include(x => x.Wire).ThenInclude(x => x.TypeWire)
                .Include(x => x.MeteringConditions).ThenInclude(x => x.PointBuildingSpans)
                .Include(x => x.Barriers)
                .Include(x => x.Reliefs)
                .Include(x => x.Line)
                .FirstOrDefault(x => x.Id == spanId);
            return GetModelContract(span, api, tWire, isUseAltitude, isDefaultCondition, airTemperature, current);
        }

        private IList<ISpan> GetSpanModelContractRange(IEnumerable<Guid> spanIds, CalculateApiN<LoggerCalculateHelper<MVLContext>> api, float? tWire = null,
            bool isUseAltitude = true, bool isDefaultCondition = false, float? airTemperature = null, float? current = null)
        {
            // Uses the same includes as the single-span loader. The result follows database order
            // rather than the order of spanIds, and a repeated id yields its span once.
            var spans = _db.Spans.AsNoTracking()
                .Include(x => x.MeteringConditions).ThenInclude(x => x.PointBuildingSpans)
                .Include(x => x.Wire).ThenInclude(x => x.TypeWire)
                .Include(x => x.Barriers)
                .Include(x => x.Reliefs)
                .Include(x => x.Line)
                .Where(x => spanIds.Contains(x.Id))
                .ToList();
            return GetSpanModelContractRange(spans, api, tWire, isUseAltitude, isDefaultCondition, airTemperature, current);
        }

        /// <summary>
        /// Loads a line with what the contract builder reads: spans for their ids, the voltage
        /// class for its name, and each terminal element with its wire and its equipment's current
        /// loads.
        /// </summary>
        private ILine GetModelLineContract(Guid lineId, CalculateApiN<LoggerCalculateHelper<MVLContext>> api, bool isDefaultCondition, IEnumerable<Guid> spanIds = null)
        {
            var line = _db.Lines.AsNoTracking()
                .Include(x => x.Spans)
                .Include(x => x.VoltageClass)
                .Include(x => x.ElementTerminalEquipments).ThenInclude(x => x.Wire)
                .Include(x => x.ElementTerminalEquipments).ThenInclude(x => x.TerminalEquipment).ThenInclude(x => x.CurrentLoads)
                .FirstOrDefault(x => x.Id == lineId);
            // A line with no spans is rejected before any contract work starts.
            if (line.Spans.Count == 0)
            {
                throw new SYVIRO.Models.CustomException.InvalidModelCalculationException("Для заданной линии нет пролетов, добавьте хотя бы один пролет");
            }
            return GetModelLineContract(line, api, isDefaultCondition, spanIds);
        }

        /// <summary>
        /// Builds the ILine contract from three parts. Span contracts cover all spans or only
        /// spanIds, terminal contracts cover the working elements the line's connection scheme
        /// keeps, and each end gets a connection type.
        /// </summary>
        private ILine GetModelLineContract(Line line, CalculateApiN<LoggerCalculateHelper<MVLContext>> api, bool isDefaultCondition, IEnumerable<Guid> spanIds = null)
        {
            ILine lineContract = new SYVIRO.Models.ContractModel.LineContract();
            lineContract.Name = line.Name;
            lineContract.From = line.NameFrom;
            lineContract.To = line.NameTo;
            lineContract.VoltageClassName = line.VoltageClass.Name.ToString() ?? "";
            IList<ISpan> spans = null;
            if (spanIds != null)
            {
                // Restricting spans does not restrict terminals; all working elements of the line
                // are still considered.
                spans = GetSpanModelContractRange(spanIds, api, null, true, isDefaultCondition);
            }
            else
            {
                spans = GetSpanModelContractRange(line.Spans.Select(x => x.Id), api, null, true, isDefaultCondition);
            }
            var terminals = new List<ITerminalEquipment>();
            foreach (var element in line.ElementTerminalEquipments.Where(x => x.IsWork))
            {
                // Each scheme drops elements by Group and Position before mapping. SingleBus keeps
                // group 1 only, and Disconnector_SwitchOff drops group 3 at the start and
                // everything but group 1 at the end. SwitchOff_Disconnector mirrors that rule.
                // Schemes not listed keep every working element. For example, under SingleBus an
                // element in group 2 is skipped.
                switch (line.TypeEquipmentConnection)
                {
                    case ETypeLineEqConnection.SingleBus:
                        if (element.Group != 1)
                        {
                            continue;
                        }
                        break;
                    case ETypeLineEqConnection.Disconnector_SwitchOff:
                        if (element.Position == SYVIRO.Models.Enums.EPositionTerminal.Start && element.Group == 3)
                        {
                            continue;
                        }
                        if (element.Position == SYVIRO.Models.Enums.EPositionTerminal.End && element.Group != 1)
                        {
                            continue;
                        }
                        break;
                    case ETypeLineEqConnection.SwitchOff_Disconnector:
                        if (element.Position == SYVIRO.Models.Enums.EPositionTerminal.Start && element.Group != 1)
                        {
                            continue;
                        }
                        if (element.Position == SYVIRO.Models.Enums.EPositionTerminal.End && element.Group == 3)
                        {
                            continue;
                        }
                        break;
                    case ETypeLineEqConnection.Disconnector_SwitchOff_CurrentTransformer:
                        if (element.Group == 3)
                        {
                            continue;
                        }
                        break;
                    case ETypeLineEqConnection.CurrentTransformer_Disconnector_SwitchOff:
                        if (element.Position == SYVIRO.Models.Enums.EPositionTerminal.End && element.Group != 1)
                        {
                            continue;
                        }
                        break;
                    case ETypeLineEqConnection.CurrentTransformer_Disconnector_SwitchOff_Blocker:
                        if (element.Position == SYVIRO.Models.Enums.EPositionTerminal.End && element.Group == 3)
                        {
                            continue;
                        }
                        break;
                    case ETypeLineEqConnection.SwitchOff_Disconnector_CurrentTransformer:
                        if (element.Position == SYVIRO.Models.Enums.EPositionTerminal.Start && element.Group != 1)
                        {
                            continue;
                        }
                        break;
                    case ETypeLineEqConnection.Disconnector_SwitchOff_CurrentTransformer_Blocker:
                        if (element.Position == SYVIRO.Models.Enums.EPositionTerminal.Start && element.Group == 3)
                        {
                            continue;
                        }
                        break;
                }
                var terminal = new TerminalEquipmentContract();
                terminal.IsWork = element.IsWork;
                terminal.Name = element.Name;
                // Start maps to 0 and every other position to 1. CalculateCurrent, GetCountRows
                // and the notes treat 0 as the From end and anything else as the To end.
                terminal.Position = (byte)(element.Position == SYVIRO.Models.Enums.EPositionTerminal.Start ? 0 : 1);
                terminal.Group = element.Group;
                terminal.Count = element.Count;
                // Heating temperatures come from the element's wire, and an element without a wire
                // gets 0 for both.
                terminal.EmergencyHeatingTemperature = element.WireId.HasValue ? element.Wire.EmergencyHeatingTemperature : 0f;
                terminal.PermissibleHeatingTemperature = element.WireId.HasValue ? element.Wire.PermissibleHeatingTemperature : 0f;
                // Loads are split by type into long and maximum sets. These are lazy LINQ queries,
                // so new CurrentLoadContract objects are made on each enumeration. An element
                // without equipment gets empty arrays.
                terminal.CurrentLoadLong = !element.TerminalEquipmentId.HasValue
                    ? new ICurrentLoad[0]
                    : element.TerminalEquipment.CurrentLoads.Where(x => x.Type == SYVIRO.Models.Enums.ETypeTerminalCurrent.Long)
                        .Select<CurrentLoad, ICurrentLoad>(x => new CurrentLoadContract(x));
                terminal.CurrentLoadMaximum = !element.TerminalEquipmentId.HasValue
                    ? new ICurrentLoad[0]
                    : element.TerminalEquipment.CurrentLoads.Where(x => x.Type == SYVIRO.Models.Enums.ETypeTerminalCurrent.Maximum)
                        .Select<CurrentLoad, ICurrentLoad>(x => new CurrentLoadContract(x));
                // A wire element gets a null Current. When the element also has equipment, the
                // equipment's A value replaces it, since that assignment comes second.
                if (element.WireId.HasValue)
                {
                    terminal.Current = null;
                    terminal.Wire = new Models.ContractModels.WireContract(element.Wire);
                }
                if (element.TerminalEquipmentId.HasValue)
                {
                    terminal.Current = (float)element.TerminalEquipment.A;
                }
                // Type ids map to ETypeTerminal. Bus, Tire and CableLine take the wire's name, or
                // the equipment's name when there is no wire; merging later compares names for
                // buses and tires. An unknown type id leaves TypeTerminal at its default.
                if (element.TypeTerminalEquipmentId == GuideHelper.TypeTerminalEquipment.Blocker)
                {
                    terminal.TypeTerminal = ETypeTerminal.Blocker;
                }
                else if (element.TypeTerminalEquipmentId == GuideHelper.TypeTerminalEquipment.Bus)
                {
                    terminal.Name = element.WireId.HasValue ? element.Wire.Name : element.TerminalEquipment.Name;
                    terminal.TypeTerminal = ETypeTerminal.Bus;
                }
                else if (element.TypeTerminalEquipmentId == GuideHelper.TypeTerminalEquipment.CurrentTransformer)
                {
                    terminal.TypeTerminal = ETypeTerminal.CurrentTransformer;
                }
                else if (element.TypeTerminalEquipmentId == GuideHelper.TypeTerminalEquipment.Disconnector)
                {
                    terminal.TypeTerminal = ETypeTerminal.Disconnector;
                }
                else if (element.TypeTerminalEquipmentId == GuideHelper.TypeTerminalEquipment.Tire)
                {
                    terminal.Name = element.WireId.HasValue ? element.Wire.Name : element.TerminalEquipment.Name;
                    terminal.TypeTerminal = ETypeTerminal.Tire;
                }
                else if (element.TypeTerminalEquipmentId == GuideHelper.TypeTerminalEquipment.SwitchOff)
                {
                    terminal.TypeTerminal = ETypeTerminal.SwitchOff;
                }
                else if (element.TypeTerminalEquipmentId == GuideHelper.TypeTerminalEquipment.CableLine)
                {
                    terminal.Name = element.WireId.HasValue ? element.Wire.Name : element.TerminalEquipment.Name;
                    terminal.TypeTerminal = ETypeTerminal.Cable;
                }
                terminals.Add(terminal);
            }
            lineContract.Terminals = terminals;
            lineContract.Spans = spans;
            // Both ends default to Single. Three schemes set Double:
            // Disconnector_SwitchOff_CurrentTransformer at both ends, Disconnector_SwitchOff at
            // the From end, and SwitchOff_Disconnector at the To end.
            lineContract.FromConnectionType = ETypeConnection.Single;
            lineContract.ToConnectionType = ETypeConnection.Single;
            switch (line.TypeEquipmentConnection)
            {
                case ETypeLineEqConnection.Disconnector_SwitchOff_CurrentTransformer:
                    lineContract.FromConnectionType = ETypeConnection.Double;
                    lineContract.ToConnectionType = ETypeConnection.Double;
                    break;
                case ETypeLineEqConnection.Disconnector_SwitchOff:
                    lineContract.FromConnectionType = ETypeConnection.Double;
                    break;
                case ETypeLineEqConnection.SwitchOff_Disconnector:
                    lineContract.ToConnectionType = ETypeConnection.Double;
                    break;
            }
            return lineContract;
        }

        /// <summary>
        /// Builds the span's height profile from barriers, measured points and stored relief rows,
        /// sorted by distance along the span.
        /// </summary>
        private async Task<IList<Relief>> GetRelief(Span span, bool isUseAltitude)
        {
            var reliefs = new List<Relief>();
            // Each barrier becomes a Barrier relief at its distance, with its altitude as the
            // height.
            foreach (var barrier in span.Barriers)
            {
                reliefs.Add(new Relief
                {
                    Distance = barrier.DistanceBarrier,
                    Height = barrier.Altitude,
                    Span = span,
                    SpanId = span.Id,
                    Type = ETypeRelief.Barrier
                });
            }
            var metering = span.MeteringConditions.FirstOrDefault(x => x.Using);
            if (metering == null)
            {
                throw new SYVIRO.Models.CustomException.InvalidModelCalculationException("Не задан замер пролета или он не отмечен, как используемый");
            }
            foreach (var point in metering.PointBuildingSpans)
            {
                // A point whose Distance is 0.01 or less is placed at mid-span; for example,
                // LengthSpan 300 gives 150.
                reliefs.Add(new Relief
                {
                    Distance = point.Distance > 0.01 ? point.Distance : span.LengthSpan / 2f,
                    Height = point.Altitude,
                    Span = span,
                    SpanId = span.Id,
                    Type = ETypeRelief.PointMeasuring
                });
            }
            // Stored reliefs are queried separately and appended after the barriers and points.
            reliefs.AddRange(_db.Reliefs.Where(x => x.SpanId == span.Id).ToList());
            // OrderBy is stable, so at equal distance barriers come before measured points, and
            // points come before stored reliefs.
            return reliefs.OrderBy(x => x.Distance).ToList();
        }

        /// <summary>
        /// Wraps the calculated span in a SpanCalcView and fills in the display name of its air
        /// pollution type.
        /// </summary>
        private SYVIRO.Models.CalcViewModels.SpanCalcView GetResultSpanModel(ICalcSpan span, ISpan baseSpan,
                IEnumerable<SYVIRO.Models.TypeAirPolution> typesAirPolution = null)
        {
            var viewRes = new SYVIRO.Models.CalcViewModels.SpanCalcView(span, baseSpan);
            
            Guid polutionId = Guid.Empty;
            TypeAirPolution typeAir = null;
            // ETypeAir is mapped back to its guide id, and any value outside the four known ones
            // is shown as NotInclude.
            switch (baseSpan.Condition.TypeAirPolution)
            {
                case ETypeAir.Dirty:
                    polutionId = GuideHelper.TypeAir.Dirty;
                    break;
                case ETypeAir.Sunny:
                    polutionId = GuideHelper.TypeAir.Sunny;
                    break;
                case ETypeAir.Polluted:
                    polutionId = GuideHelper.TypeAir.Polluted;
                    break;
                case ETypeAir.NotInclude:
                    polutionId = GuideHelper.TypeAir.NotInclude;
                    break;
                default:
                    polutionId = GuideHelper.TypeAir.NotInclude;
                    break;
            }
            // Without a preloaded list each call makes its own query; GetCalculatedLine passes a
            // list instead.
            if (typesAirPolution == null)
            {
                typeAir = _db.TypeAirPolutions.AsNoTracking().FirstOrDefault(x => x.Id == polutionId);
            }
            else
            {
                typeAir = typesAirPolution.FirstOrDefault(x => x.Id == polutionId);
            }
            // A missing guide row gives an empty name.
            viewRes.TypeAirPolutionName = typeAir == null ? "" : typeAir.Name;
            return viewRes;
        }

        /// <summary>
        /// Вычисляет токи, протекающие по оборудованию
        /// </summary>
        /// <param name="terminalsLine">Коллекция оборудования, подключенного параллельно</param>
        /// <param name="position">Определяет по, какой позиции (в начале или в конце) расчитывается минимальное количество параллельного оборудования, например (disconnector requerement)</param>
        /// <param name="group">Определяет в какой группе расчитывается минимальное количество параллельного оборудования, например (bus requerement)</param>
        /// <param name="line">Модель линии</param>
        /// <param name="positionAd">Определяет по, какой дополнительной позиции (в начале или в конце) расчитывается минимальное количество параллельного оборудования, например (disconnector and switchOff if requerement)</param>
        /// <param name="groupAd">Определяет в какой дополнительной группе расчитывается минимальное количество параллельного оборудования, например (bus and switchOff if requerement)</param>
        private SYVIRO.Models.CalcViewModels.TerminalCalcView CalculateCurrent(IEnumerable<ITerminalEquipment> terminalsLine,
                int position, int group,
            ILine line, Line model, CalculateApiN<LoggerCalculateHelper<MVLContext>> api, IList<SYVIRO.Models.CalcViewModels.TerminalCalcView> resTerms,
                    int? positionAd = null, int? groupAd = null)
        {
            var powerTerms = terminalsLine.Where(x => (x.Position == position && x.Group == group) || (groupAd == x.Group && positionAd == x.Group)).ToList();
            string additionName = "(рем. ";
            // Every selected terminal is removed from line.Terminals, which changes the contract
            // passed in, and its name is appended to the '(рем. ' caption.
            powerTerms.ForEach(x => { line.Terminals.Remove(x); additionName += x.Name + ", "; });
            List<ITerminalEquipment> resEquips = new List<ITerminalEquipment>();
            foreach (var t in line.Terminals)
            {
                bool isName = false;
                if (t.TypeTerminal == ETypeTerminal.Bus || t.TypeTerminal == ETypeTerminal.Tire)
                {
                    isName = true;
                }
                // Remaining terminals merge when Current, type and position match, every long and
                // maximum load current of the kept entry appears in the new one, and buses and
                // tires share a name. A merge adds one to Count, whatever the merged element's own
                // Count.
                var sameEquipment = resEquips.FirstOrDefault(x => x.Current == t.Current
                    && x.CurrentLoadLong.All(c => t.CurrentLoadLong.Any(tc => tc.TheCurrent == c.TheCurrent))
                    && x.CurrentLoadMaximum.All(c => t.CurrentLoadMaximum.Any(tc => tc.TheCurrent == c.TheCurrent))
                    && x.TypeTerminal == t.TypeTerminal
                    && x.Position == t.Position
                    && (isName ? x.Name == t.Name : true));
                if (sameEquipment == null)
                {
                    resEquips.Add(new TerminalEquipmentContract
                    {
                        Name = t.Name,
                        IsWork = t.IsWork,
                        Wire = t.Wire,
                        Count = t.Count,
                        Current = t.Current,
                        CurrentLoadLong = t.CurrentLoadLong,
                        CurrentLoadMaximum = t.CurrentLoadMaximum,
                        Group = t.Group,
                        EmergencyHeatingTemperature = t.EmergencyHeatingTemperature,
                        PermissibleHeatingTemperature = t.PermissibleHeatingTemperature,
                        Position = t.Position,
                        TypeTerminal = t.TypeTerminal
                    });
                }
                else
                {
                    sameEquipment.Count++;
                }
            }
            // The merged list replaces line.Terminals before the calculation, which is another
            // change to the passed contract.
            line.Terminals = resEquips.ToList();
            var modelCalcRes = api.CalculateTerminalEquipment(line);
            
            // Trim drops the trailing space, but Remove(Length - 2) is measured on the untrimmed
            // string, so the comma goes too. '(рем. A, B, ' becomes '(рем. A, B', and then ' на '
            // plus the result's From or To name is appended.
            additionName = additionName.Trim().Remove(additionName.Length - 2) + " на " + (position == 0 ? modelCalcRes.From : modelCalcRes.To) + ")";
            var modelView = new SYVIRO.Models.CalcViewModels.TerminalCalcView()
            {
                AdditionName = additionName,
                Name = line.Name,
                ID = model.Id,
                From = model.NameFrom,
                To = model.NameTo,
                TableRowsCount = GetCountRows(resEquips),
                Rows = modelCalcRes.Terminals
            };
            resTerms.Add(modelView);
            return modelView;
        }

        /// <summary>
        /// Derives one report variant from already calculated rows without calling the api again.
        /// With remPos and remGroup both set it is a repair variant: rows at that position and
        /// group are dropped, and their distinct names go into AdditionName. Otherwise all rows are
        /// used and AdditionName stays empty.
        /// </summary>
        private SYVIRO.Models.CalcViewModels.TerminalCalcView CalculateCurrent(SYVIRO.Models.CalcViewModels.TerminalCalcView source, int? remPos, int? remGroup)
        {
            SYVIRO.Models.CalcViewModels.TerminalCalcView resTerm = new SYVIRO.Models.CalcViewModels.TerminalCalcView
            {
                AdditionName = "",
                Name = source.Name,
                ID = source.ID,
                From = source.From,
                To = source.To
            };
            // The list is copied so removals leave source.Rows intact, but the row objects
            // themselves are shared with the source.
            var terms = new List<IIdtnRow>(source.Rows);
            var resRows = new List<IIdtnRow>();
            if (remPos.HasValue && remGroup.HasValue)
            {
                var powerTerms = terms.Where(x => (x.Position == remPos && x.Group == remGroup)).ToList();
                resTerm.AdditionName = "(рем. " + string.Join(", ", powerTerms.Select(s => s.Name).Distinct()) + " на " + (remPos == 0 ? source.From : source.To) + ")";
                powerTerms.ForEach(x => { terms.Remove(x); });
            }
            
            // Cable and Beam rows pass through unchanged, and every other type is aggregated
            // below.
            resRows.AddRange(terms.Where(x => x.Type == ETypeTerminal.Cable || x.Type == ETypeTerminal.Beam));
            var termsNames = Enum.GetValues(typeof(ETypeTerminal)).Cast<ETypeTerminal>().Distinct();
            var temperatures = Enum.GetValues(typeof(ETemperatureTerminal)).Cast<ETemperatureTerminal>().Distinct();
            var current = Enum.GetValues(typeof(ETypeTerminalCurrent)).Cast<ETypeTerminalCurrent>().Distinct();
            // Loops run over every terminal type, current type and temperature in numeric enum
            // order, then over positions 0 and 1, so output rows follow that nesting. A
            // combination without rows yields no output row.
            foreach (var termType in termsNames)
            {
                if (termType != ETypeTerminal.Cable && termType != ETypeTerminal.Beam)
                {
                    bool isName = false;
                    if (termType == ETypeTerminal.Bus || termType == ETypeTerminal.Tire)
                    {
                        isName = true;
                    }
                    foreach (var curType in current)
                    {
                        foreach (var temp in temperatures)
                        {
                            for (byte pos = 0; pos < 2; pos++)
                            {
                                var groups = terms.Where(x => x.Type == termType && x.TypeCurrent == curType && x.Temperature == temp && x.Position == pos).GroupBy(g => isName ? "" : "");
                                foreach (var group in groups)
                                {
                                    if (group.Count() >= 1)
                                    {
                                        var tFrist = group.First();
                                        double? final = null;
                                        double? final1 = null;
                                        double? final2 = null;
                                        // Rows are split by Group 1, 2 and 3; a row with any other
                                        // group number takes no part in the current or the count.
                                        var first = group.Where(x => x.Group == 1).ToList();
                                        var second = group.Where(x => x.Group == 2).ToList();
                                        var third = group.Where(x => x.Group == 3).ToList();
                                        // Buses and tires add their currents within a group, while
                                        // every other type takes the lowest current in the group.
                                        if (termType == ETypeTerminal.Bus || termType == ETypeTerminal.Tire)
                                        {
                                            if (first.Count > 0)
                                            {
                                                final1 = first.Sum(x => x.Current);
                                            }
                                            if (second.Count > 0)
                                            {
                                                final2 = second.Sum(x => x.Current);
                                            }
                                            if (third.Count > 0)
                                            {
                                                final = third.Sum(x => x.Current);
                                            }
                                        }
                                        else
                                        {
                                            if (first.Count > 0)
                                            {
                                                final1 = first.Min(x => x.Current);
                                            }
                                            if (second.Count > 0)
                                            {
                                                final2 = second.Min(x => x.Current);
                                            }
                                            if (third.Count > 0)
                                            {
                                                final = third.Min(x => x.Current);
                                            }
                                        }
                                        // Groups 1 and 2 are added together, and the result is
                                        // capped by group 3. A bus with group 1 currents 600 and
                                        // 400 and group 2 current 800 gives 1800. A disconnector
                                        // with group 1 currents 1000 and 630 and group 3 current
                                        // 500 gives min(630, 500) = 500.
                                        double? finalSecond = null;
                                        if (final1 != null && final2 != null)
                                        {
                                            finalSecond = final1 + final2;
                                        }
                                        else if (final1 != null)
                                        {
                                            finalSecond = final1;
                                        }
                                        else if (final2 != null)
                                        {
                                            finalSecond = final2;
                                        }

                                        // A missing side is treated as Double.MaxValue so the
                                        // other side wins the minimum. When both sides are missing
                                        // the result is set to 0.
                                        double finalRes = Math.Min(finalSecond ?? Double.MaxValue, final ?? Double.MaxValue);
                                        if (finalRes == Double.MaxValue)
                                        {
                                            finalRes = 0;
                                        }
                                        string nameRes = "";
                                        if (isName)
                                        {
                                            // For buses and tires the name lists a count per name;
                                            // for example, two B1 rows with Count 1 each and one
                                            // B2 row give '2xB1, 1xB2'.
                                            var nameGr = group.GroupBy(g => g.Name).Select(s => new { Name = s.Key, Count = s.Sum(x => x.Count) });
                                            nameRes = string.Join(", ", nameGr.Select(s => s.Count + "x" + s.Name));
                                        }
                                        // The aggregated row always gets Group 1, the first row's
                                        // span name, and the summed Count of groups 1 to 3.
                                        int countRes = first.Sum(x => x.Count) + second.Sum(x => x.Count) + third.Sum(x => x.Count);
                                        resRows.Add(new SYVIRO.Calculate.Models.ResIdtnRow
                                        {
                                            Position = pos,
                                            Name = isName ? nameRes : "",
                                            Type = termType,
                                            Group = 1,
                                            Temperature = temp,
                                            Count = countRes,
                                            TypeCurrent = curType,
                                            SpanName = tFrist.SpanName,
                                            Current = finalRes
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
            }
            resTerm.Rows = resRows;
            resTerm.TableRowsCount = GetCountRows(resRows);
            return resTerm;
        }

        /// <summary>
        /// Computes report table heights. Key 0 is 30 plus two rows per extra entry of any type,
        /// and keys 1 and 2 are 12 plus two per extra entry at position 0 and at any other
        /// position. An extra is each entry after the first of a type at one position. For example,
        /// three disconnectors at position 0 and two buses at position 1 give {0: 36, 1: 16, 2:
        /// 14}.
        /// </summary>
        private Dictionary<int, int> GetCountRows(ICollection<ITerminalEquipment> terminals)
        {
            var tableTypes = Enum.GetValues(typeof(ETypeTerminal)).Cast<ETypeTerminal>().Distinct();
            int captionFirst = 30;
            int captionSecond = 12;
            int countBusTire = 0;
            int countRest1 = 0;
            int countRest2 = 0;
            foreach (var typeTerm in tableTypes)
            {
                var powers = terminals.Where(x => x.TypeTerminal == typeTerm);
                var powerGroup = powers.GroupBy(x => x.Position).Select(x => new { Name = x.Key, List = x.ToList() });

                foreach (var p in powerGroup)
                {
                    if (p.List.Count >= 2)
                    {
                        int count = p.List.Count - 1;
                        if (p.Name == 0)
                        {
                            countRest1 += count;
                        }
                        else
                        {
                            countRest2 += count;
                        }

                        countBusTire += count;
                    }
                }
            }

            Dictionary<int, int> rows = new Dictionary<int, int>() {
                { 0, captionFirst + countBusTire * 2},
                { 1, captionSecond + countRest1 * 2},
                { 2, captionSecond + countRest2 * 2 }
            };
            return rows;
        }

        /// <summary>
        /// Counts the same way as the terminal overload, but only rows for Norma temperature and
        /// Max current, so each aggregated entry counts once rather than once per temperature and
        /// current type.
        /// </summary>
        private Dictionary<int, int> GetCountRows(IList<IIdtnRow> rows)
        {
            var tableTypes = Enum.GetValues(typeof(ETypeTerminal)).Cast<ETypeTerminal>().Distinct();
            int captionFirst = 30;
            int captionSecond = 12;
            int countBusTire = 0;
            int countRest1 = 0;
            int countRest2 = 0;
            foreach (var typeTerm in tableTypes)
            {
                var powers = rows.Where(x => x.Type == typeTerm && x.Temperature == ETemperatureTerminal.Norma && x.TypeCurrent == ETypeTerminalCurrent.Max);
                var powerGroup = powers.GroupBy(x => x.Position).Select(x => new { Name = x.Key, List = x.ToList() });

                foreach (var p in powerGroup)
                {
                    if (p.List.Count >= 2)
                    {
                        int count = p.List.Count - 1;
                        if (p.Name == 0)
                        {
                            countRest1 += count;
                        }
                        else
                        {
                            countRest2 += count;
                        }

                        countBusTire += count;
                    }
                }
            }

            Dictionary<int, int> rowsRet = new Dictionary<int, int>() {
                { 0, captionFirst + countBusTire * 2},
                { 1, captionSecond + countRest1 * 2},
                { 2, captionSecond + countRest2 * 2 }
            };
            return rowsRet;
        }

        /// <summary>
        /// Produces the terminal report for one line. It merges identical equipment and calculates
        /// once in the given mode. It then derives the full variant and the repair variants for the
        /// line's connection scheme. Finally it rounds currents and fills in minimum values and
        /// notes for each variant.
        /// </summary>
        private IList<SYVIRO.Models.CalcViewModels.TerminalCalcView> CalculateTerminals(CalculateApiN<LoggerCalculateHelper<MVLContext>> api, 
            Line model, ILine line, SYVIRO.Calculate.Enums.ECalculateMinCurrentMode calcMode = SYVIRO.Calculate.Enums.ECalculateMinCurrentMode.Dtn)
        {
            IList<SYVIRO.Models.CalcViewModels.TerminalCalcView> resTerms = new List<SYVIRO.Models.CalcViewModels.TerminalCalcView>();
            IList<SYVIRO.Models.CalcViewModels.TerminalCalcView> resTermsRet = new List<SYVIRO.Models.CalcViewModels.TerminalCalcView>();

            // Sorting by type first groups the merged list, and so the calculation input, by
            // terminal type.
            var terms2 = line.Terminals.OrderBy(x => x.TypeTerminal).ToList();
            List<ITerminalEquipment> resEquips = new List<ITerminalEquipment>();
            foreach (var t in terms2)
            {
                bool isName = false;
                if(t.TypeTerminal == ETypeTerminal.Bus || t.TypeTerminal == ETypeTerminal.Tire)
                {
                    isName = true;
                }
                // Terminals merge when Current, type, position and group match, every long and
                // maximum load current of the kept entry appears in the new one, and buses and
                // tires share a name. A merge adds the new Count, so two 630 A disconnectors with
                // Count 1 at position 0, group 1 become one entry with Count 2.
                var sameEquipment = resEquips.FirstOrDefault(x => x.Current == t.Current 
                    && x.CurrentLoadLong.All(c => t.CurrentLoadLong.Any(tc => tc.TheCurrent == c.TheCurrent))
                    && x.CurrentLoadMaximum.All(c => t.CurrentLoadMaximum.Any(tc => tc.TheCurrent == c.TheCurrent))
                    && x.TypeTerminal == t.TypeTerminal
                    && x.Position == t.Position
                    && x.Group == t.Group
                    && (isName ? x.Name == t.Name : true));
                if (sameEquipment == null)
                {
                    resEquips.Add(new TerminalEquipmentContract
                    {
                        Name = t.Name,
                        IsWork = t.IsWork,
                        Wire = t.Wire,
                        Count = t.Count,
                        Current = t.Current,
                        CurrentLoadLong = t.CurrentLoadLong,
                        CurrentLoadMaximum = t.CurrentLoadMaximum,
                        Group = t.Group,
                        EmergencyHeatingTemperature = t.EmergencyHeatingTemperature,
                        PermissibleHeatingTemperature = t.PermissibleHeatingTemperature,
                        Position = t.Position,
                        TypeTerminal = t.TypeTerminal
                    });
                }
                else
                {
                    sameEquipment.Count += t.Count;
                }
            }
            // The caller's contract holds the merged list after this call. Clearing resEquips is
            // harmless because ToList already made a separate list.
            line.Terminals = resEquips.ToList();
            resEquips.Clear();
            // All variants come from this single calculation, because CalculateCurrent(res, ...)
            // never calls the api.
            var modelCalcRes = api.CalculateTerminalEquipment(line, calcMode);
            var res = new SYVIRO.Models.CalcViewModels.TerminalCalcView()
            {
                AdditionName = "",
                Name = line.Name,
                ID = model.Id,
                From = model.NameFrom,
                To = model.NameTo,
                Rows = modelCalcRes.Terminals
            };
            // The full variant is added first, so index 0 is always the one without repairs.
            resTerms.Add(CalculateCurrent(res, null, null));

            // Each repair variant removes group 1 or group 2 at one end, where position 0 is the
            // From end and 1 the To end. Schemes not listed get only the full variant.
            switch (model.TypeEquipmentConnection)
            {
                case ETypeLineEqConnection.Disconnector_SwitchOff:
                case ETypeLineEqConnection.CurrentTransformer_Disconnector_SwitchOff:
                    resTerms.Add(CalculateCurrent(res, 0, 1));
                    resTerms.Add(CalculateCurrent(res, 0, 2));
                    break;
                case ETypeLineEqConnection.SwitchOff_Disconnector:
                case ETypeLineEqConnection.SwitchOff_Disconnector_CurrentTransformer:
                    resTerms.Add(CalculateCurrent(res, 1, 1));
                    resTerms.Add(CalculateCurrent(res, 1, 2));
                    break;
                case ETypeLineEqConnection.Disconnector_SwitchOff_CurrentTransformer:
                case ETypeLineEqConnection.Disconnector_SwitchOff_Blocker:
                case ETypeLineEqConnection.CurrentTransformer_Disconnector_SwitchOff_Blocker:
                case ETypeLineEqConnection.Disconnector_SwitchOff_CurrentTransformer_Blocker:
                    resTerms.Add(CalculateCurrent(res, 0, 1));
                    resTerms.Add(CalculateCurrent(res, 0, 2));
                    resTerms.Add(CalculateCurrent(res, 1, 1));
                    resTerms.Add(CalculateCurrent(res, 1, 2));
                    break;
            }

            foreach (var r in resTerms)
            {
                var temperatures = Enum.GetValues(typeof(ETemperatureTerminal)).Cast<ETemperatureTerminal>().Distinct();
                var current = Enum.GetValues(typeof(ETypeTerminalCurrent)).Cast<ETypeTerminalCurrent>().Distinct();

                foreach (var term in r.Rows)
                {
                    // Currents are rounded to whole numbers before minima are found, so 630.4 and
                    // 629.6 both become 630 and count as equal. Math.Round sends exact halves to
                    // the even number.
                    term.Current = Math.Round(term.Current);
                }
                foreach (ETemperatureTerminal t in temperatures)
                {
                    foreach (ETypeTerminalCurrent currentType in current)
                    {
                        // For each temperature and current type the lowest current is found, with
                        // ties ordered by BadSpan descending for the representative row. Every row
                        // carrying that same current goes into the minimum entry.
                        var minT = r.Rows.Where(x => x.Temperature == t && x.TypeCurrent == currentType).OrderBy(x => x.Current).ThenByDescending(x => x.BadSpan).FirstOrDefault();
                        if (minT != null)
                        {
                            var list = r.Rows.Where(x => x.Temperature == t && x.TypeCurrent == currentType && x.Current == minT.Current).ToList();
                            r.MinValues.Add(new ResIdtnMinRow { Current = minT.Current, Temperature = t, TypeCurrent = currentType, MinValues = list });
                        }
                    }
                }


                // For each current type, rows that hit a minimum at any temperature except Min45
                // become notes. mulll is cleared between types, so each name, position and type
                // appears once per current type.
                var mulll = new List<IIdtnRow>();
                foreach (ETypeTerminalCurrent type in current)
                {
                    mulll.Clear();
                    foreach (var minT in r.MinValues.Where(x => x.TypeCurrent == type))
                    {
                        if (minT.Temperature != ETemperatureTerminal.Min45)
                        {
                            var coll = r.Rows.Where(x => x.TypeCurrent == type && x.Current == minT.Current && x.Temperature == minT.Temperature);

                            foreach (var term in coll)
                            {
                                if (!mulll.Any(x => x.Name == term.Name && x.Position == term.Position && x.Type == term.Type))
                                {
                                    // SortGroup orders notes within one type: cable and beam get
                                    // 1, tire and bus get 2, and the rest get 3.
                                    int type1 = 0;
                                    if (term.Type == ETypeTerminal.Cable || term.Type == ETypeTerminal.Beam)
                                    {
                                        type1 = 1;
                                    }
                                    else if (term.Type == ETypeTerminal.Tire || term.Type == ETypeTerminal.Bus)
                                    {
                                        type1 = 2;
                                    }
                                    else
                                    {
                                        type1 = 3;
                                    }
                                    mulll.Add(term);
                                    string str = "";
                                    // A beam note names its span in parentheses, and any other
                                    // note names the From or To end by its position.
                                    if (term.Type == ETypeTerminal.Beam)
                                    {
                                        str = EnumHelper.GetDescription(term.Type) + " " + term.Name + " (" + term.SpanName + ")";
                                    }
                                    else
                                    {
                                        str = EnumHelper.GetDescription(term.Type) + " " + term.Name + " " + (term.Position == 0 ? r.From : r.To);
                                    }
                                    r.Notes.Add(new NoteTerminalRow { Type = term.Type, 
                                        TypeCurrent = minT.TypeCurrent, Note = str, SortGroup = type1 });
                                    // Notes are re-sorted after each addition by type and then
                                    // SortGroup; OrderBy is stable, so equal keys keep insertion
                                    // order.
                                    r.Notes = r.Notes.OrderBy(x => x.Type).ThenBy(x => x.SortGroup).ToList();
                                }
                            }
                        }
                    }
                }

                resTermsRet.Add(r);
            }
            return resTermsRet;
        }

        /// <summary>
        /// Builds the first span contract for the id and passes it to TestFuncSpan; the caller
        /// supplies the api and its logger.
        /// </summary>
        public void TestFunc(CalculateApiN<LoggerCalculateHelper<MVLContext>> api, Guid spanId)
        {
            List<Guid> spanIds = new List<Guid>();
            spanIds.Add(spanId);
            var span = GetSpanModelContractRange(spanIds, api).FirstOrDefault();

            api.TestFuncSpan(span);
        }
	}
}
