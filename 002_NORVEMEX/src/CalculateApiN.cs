/*
 * Computes thermal and mechanical results for overhead line spans, whole lines and wires: wire
 * temperature, tension and sag, wire points, clearance to ground and barriers, and long-term,
 * emergency and overload currents. Most public methods share one frame. When the logger is not
 * switched off, they serialise their input to indented JSON and store a log record. They then
 * create a fresh MethodsAPI helper bound to that record's id, run the computation through it, and
 * update the record from a finally block. The helper sits in one shared field, so a nested public
 * call, such as CalculateSpan calling GetTensionWire and CalculateMechAll, replaces it for the
 * rest of the outer call. Line-level methods run CalculateSpan once per span under that span's
 * worst conditions and then reduce the results to minima across spans and air temperatures.
 * Several methods write back into the objects they receive: span conditions, barrier altitudes and
 * the air temperature of shared condition objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using static GlobalLibrary.EnumHelper;
using SYVIRO.Calculate.Enums;
using Newtonsoft.Json;
using SYVIRO.Calculate.CalculatePart;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.ContractModel;
using SYVIRO.Calculate.Exceptions;
using SYVIRO.Calculate.Extension;
using SYVIRO.Calculate.Logger;
using SYVIRO.Calculate.Logger.Attributes;
using SYVIRO.Calculate.Logger.Models;
using SYVIRO.Calculate.Models;
using SYVIRO.Calculate.Models.Internal;
using SYVIRO.Models.CalcViewModels;
using SYVIRO.Calculate.Models.ApiModels;
using SYVIRO.Calculate.Models.ContractModels;

namespace SYVIRO.Calculate
{
    /// <summary>
    /// Generic over the logger type, so any ICalculationLogger can be passed in. Between calls an
    /// instance keeps only the logger and the most recently created helper, and no calculation
    /// results.
    /// </summary>
    public class CalculateApiN<TLog> where TLog : ICalculationLogger
    {
        /// <summary>
        /// Logger supplied by the constructor. Its Level is read before every logging step, and
        /// ELogLevel.SwitchOff skips serialisation, record creation and all updates.
        /// CalculateGroupLine can lower this level on the shared logger, and the change outlasts
        /// that call.
        /// </summary>
        TLog _logger;

        /// <summary>
        /// Основное API для работы с механическим и тепловым расчётом
        /// </summary>
        public CalculateApiN(TLog logger)
        {
            _logger = logger;
        }
        
        /// <summary>
        /// Helper that exposes the calculation parts (Wires, Gamma, Sigms, Sags, Points, Currents
        /// and others). Most public methods replace it on entry, so a nested public call made
        /// partway through another method leaves the outer method using the nested call's instance
        /// from then on. With logging off it is built with Guid.Empty instead of a record id.
        /// </summary>
        private CalculatePart.MethodsAPI _api;

        /// <summary>
        /// Вычисление температуры провода по параметрам
        /// </summary>
        /// <returns>Температура провода</returns>
        public float SetupTemperatureWire(float tAir, ISpan span, float? tWireS = null, float eps = 0.096f)
        {
            // Wire temperature with the air temperature taken from the argument rather than from
            // the span. The id starts as a random value so the finally block always has one; with
            // logging on it is replaced by the id that AddCalculation returns.
            var guid = Guid.NewGuid();
            // The record starts in the Before state and moves to Success or Error later. The same
            // object is passed to every update made for this call.
            var logStr = new ApiLog
            {
                Method = nameof(SetupTemperatureWire),
                CalculationTime = DateTime.Now.ToUniversalTime(),
                Result = EResultCalculation.Before
            };

            try
            {
                // Logging setup has its own try with an empty catch, so a failure in serialisation
                // or in AddCalculation is swallowed and the calculation still runs. If the failure
                // comes before _api is assigned, _api keeps the instance from an earlier call, or
                // stays null if none was ever created.
                try
                {
                    if (_logger.Level != ELogLevel.SwitchOff)
                    {
                        // ReferenceLoopHandling.Ignore lets Json.NET serialise object graphs that
                        // point back to their parents without throwing on the loop.
                        var spanStr = JsonConvert.SerializeObject(span, Formatting.Indented,
                            new JsonSerializerSettings()
                            {
                                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                            });
                        logStr.Parametrs = string.Format(
                            "tAir:{0}; span:{1}; tWireS: {2};", 
                            tAir.ToString() ?? "", spanStr, tWireS);
                        // AddCalculation returns a task, and .Result blocks until the logger hands
                        // back the record id. The new helper then carries that id for its own log
                        // entries.
                        guid = _logger.AddCalculation(logStr).Result;
                        _api = new CalculatePart.MethodsAPI(guid, _logger);
                    }
                    else _api = new CalculatePart.MethodsAPI(Guid.Empty, _logger);
                }
                catch
                {
                    
                }

                // tAir from the argument replaces the span's air temperature. Wind speed, wind
                // direction and current still come from span.Condition.
                var res = _api.Wires.TemperatureWire(tAir, span.Condition.WindSpeed,
                    span.Condition.WindDirection, span.Condition.TheCurent, span, null);

                // On success the record is updated here and then again by the finally block, so it
                // receives the same data twice.
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Success;
                    logStr.Message = $"Результат: {res}"; 
                    _logger.UpdateResultCalculation(guid, logStr);
                }

                return res;
            }
            catch(Exception ex)
            {
                // The error description is stored on the record and the exception is rethrown, so
                // the caller still sees the failure. The finally block is what writes this Error
                // status.
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Error;
                    logStr.Message = ex.GetDescription();
                }
                throw ex;
            }
            finally
            {
                // Runs on both paths. On the error path this is the only update that carries the
                // Error status set in the catch.
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    _logger.UpdateResultCalculation(guid, logStr);
                }
            }
        }

        /// <summary>
        /// Вычисление температуры провода
        /// </summary>
        /// <returns>Температура провода</returns>
        public float GetTemperatureWire(ISpan span)
        {
            // Same frame as SetupTemperatureWire, but every weather value, air temperature
            // included, is taken from span.Condition.
            var guid = Guid.NewGuid();
            var logStr = new ApiLog
            {
                Method = nameof(GetTemperatureWire),
                CalculationTime = DateTime.Now.ToUniversalTime(),
                Result = EResultCalculation.Before
            };

            try
            {
                try
                {
                    if (_logger.Level != ELogLevel.SwitchOff)
                    {
                        var spanStr = JsonConvert.SerializeObject(span, Formatting.Indented,
                            new JsonSerializerSettings()
                            {
                                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                            });
                        logStr.Parametrs = "span:" + spanStr;
                        guid = _logger.AddCalculation(logStr).Result;
                        _api = new CalculatePart.MethodsAPI(guid, _logger);
                    }
                    else _api = new CalculatePart.MethodsAPI(Guid.Empty, _logger);
                }
                catch
                {
                }

                // The trailing null argument leaves out the condition object that CalculateSpan
                // passes in its own call to this method.
                var result = _api.Wires.TemperatureWire(span.Condition.AirTemperature, span.Condition.WindSpeed,
                    span.Condition.WindDirection, span.Condition.TheCurent, span, null);


                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Success;
                    logStr.Message = "Результат: " + result.GetStringValue();
                    _logger.UpdateResultCalculation(guid, logStr);
                }

                return result;
            }
            catch (Exception ex)
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Error;
                    logStr.Message = ex.GetDescription();
                }

                throw ex;
            }
            finally
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    _logger.UpdateResultCalculation(guid, logStr);
                }
            }
        }
        
        /// <summary>
        /// Вычисление точек провода в пролёте
        /// </summary>
        /// <param name="tWire">Температура провода</param>
        /// <param name="span">Пролёт</param>
        /// <param name="sigm0">sigm0</param>
        /// <param name="withPoints">Если true - будут вычислены точки провода в пролёте</param>
        /// <param name="condition">Опциональные условия</param>
        /// <returns>Объект типа ResSpan содержащий информацию о пролёте</returns>
        public ResSpan CalculateMechAll(float tWire, ISpan span, float sigm0 = 0.0f, bool withPoints = false,
            IConditionPoints condition = null)
        {
            // Tension, sags, end traction, lowest ground height and barrier distances of one span
            // at wire temperature tWire. It calls the public GetTensionWire internally, so that
            // call logs its own record and replaces _api.
            var guid = Guid.NewGuid();
            var logStr = new ApiLog
            {
                Method = nameof(CalculateMechAll),
                CalculationTime = DateTime.Now.ToUniversalTime(),
                Result = EResultCalculation.Before
            };

            try
            {
                try
                {
                    if (_logger.Level != ELogLevel.SwitchOff)
                    {
                        var spanStr = JsonConvert.SerializeObject(span, Formatting.Indented,
                            new JsonSerializerSettings()
                            {
                                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                            });
                        logStr.Parametrs = string.Format(
                            "tWire:{0}; span:{1}; withPoints: {2};", 
                            tWire.ToString() ?? "", spanStr, withPoints);
                        guid = _logger.AddCalculation(logStr).Result;
                        _api = new CalculatePart.MethodsAPI(guid, _logger);
                    }
                    else _api = new CalculatePart.MethodsAPI(Guid.Empty, _logger);
                }
                catch
                {
                }


                // From this condition only WireTemperature is read, as the reference temperature
                // for the state change in SigmaR. Geometry, wind and wire data always come from
                // the span.
                if (condition == null)
                    condition = span.Condition;

                var wire = span.Wire;
                float x1 = 0;
                float x2 = 0;
                // lcr is the span length under a local name; x1 and x2 are filled later by
                // LengthEqSpan.
                float lcr = span.LengthSpan;
                
                // Height difference between the two suspension points, each taken from ground
                // altitude plus support height. The length, sag and point steps below all share
                // it.
                float deltaH = _api.Wires.DeltaHWire(span.Altitude1, span.HeightSupport1,
                    span.Altitude2, span.HeightSupport2);
                // Specific mass and rated cross-section are the sums of the aluminium and steel
                // parts, so a wire without steel adds zero for those fields.
                float specificMass = wire.SpecificMassAluminium + wire.SpecificMassSteel;
                float s = wire.SquareAluminiumRated + wire.SquareSteelRated;

                // gamma0 is the own-weight load and drives the sag and geometry steps. gamma may
                // include wind and is used only to carry the tension to tWire.
                float gamma0 = _api.Gamma.Ga1n(specificMass, s);
                float gamma;
                // With a positive wind speed, Ga6n combines the weight load from Ga1n with the
                // wind load from Ga4n. At zero or negative wind speed, gamma is Ga1n of the same
                // inputs as gamma0.
                if (span.Condition.WindSpeed > 0)
                {
                    var gamma1 = _api.Gamma.Ga1n(specificMass, s);
                    var gamma4 =
                        _api.Gamma.Ga4n(
                            vWind: span.Condition.WindSpeed, dWind: span.Condition.WindDirection,
                            diameterWire: span.Wire.DiameterWire, squareWire: s, lengthSpan: span.LengthSpan);
                    gamma = _api.Gamma.Ga6n(gamma1, gamma4);
                }
                else
                    gamma = _api.Gamma.Ga1n(specificMass, s);
                
                // The starting tension comes from GetTensionWire, which throws unless
                // span.Condition holds exactly one measuring point.
                var sigmR0 = GetTensionWire(span.Condition.WireTemperature, span);
                if(sigmR0 is null)
                    throw new Exception("Ошибка вычисления sigm0R, значение не определено");
                // SigmaR carries the starting tension from the condition's wire temperature to
                // tWire. The result becomes sigm0 for every step that follows.
                sigm0 = _api.Sigms.SigmaR(sigmR0.Value, gamma, condition.WireTemperature, gamma0, tWire,
                    span.LengthSpan, deltaH, span.Wire);
                // LengthEqSpan writes through its ref arguments in the order x2, then x1. sagBig
                // is taken from x1 and sagSmall from x2, so swapping the refs swaps which sag is
                // which.
                _api.LengthSpans.LengthEqSpan(gamma0, sigm0, lcr, deltaH, ref x2, ref x1);

                // Both sags use gamma0, so wind affects the geometry only through the tension
                // found above.
                float sagBig = _api.Sags.Sag(sigm0, gamma0, x1);
                float sagSmall = _api.Sags.Sag(sigm0, gamma0, x2);
                // Tj is the larger of the two end tractions, each from the maximum stress for that
                // end's sag, so the governing end is picked without a separate test.
                float tJ = Math.Max(
                    _api.Sags.TractionMax(_api.Sigms.SigmaMax(gamma0, sigm0, sagBig), s),
                    _api.Sags.TractionMax(_api.Sigms.SigmaMax(gamma0, sigm0, sagSmall), s));
                // XForSag gives the distance that locates the deepest point, and MaxSagByX
                // evaluates the sag there from both half-spans.
                float distanceByXMaxSag = _api.Sags.XForSag(span.LengthSpan, x2);

                var sagMax = _api.Sags.MaxSagByX(distanceByXMaxSag, x2, lcr, sagBig, sagSmall, gamma0, sigm0);
                // MinToGround takes the whole span, relief included; only its HMin is kept in the
                // result.
                var hMin = _api.Spans.MinToGround(gamma0, sigm0, sagBig,sagSmall, x1, x2,span);

                // Starts as an empty object so DistancesOfBarrier can always be assigned. The
                // point list is filled only when withPoints is true.
                var pointsWire = new WirePoints();
                if (withPoints)
                    pointsWire = _api.Points.GetAllPoints(span.Reliefs, 
                        sigm0, gamma0, lcr, x1, x2,deltaH,span.Altitude1,span.HeightSupport1,span.Altitude2,span.HeightSupport2, 
                        sagBig, sagSmall, sagMax);
         
                // Barrier distances are computed whether or not points were asked for, so
                // CalculateSpan can read one for every barrier from the result.
                pointsWire.DistancesOfBarrier = _api.Points.GetDistanceToBarriers(span.Barriers,span.Reliefs,sagBig,sagSmall,x1,x2,gamma0,sigm0,span.HeightSupport1,span.HeightSupport2, span.Altitude1, span.Altitude2);

                ResSpan res = new ResSpan
                {
                    ID = span.ID,
                    SortNumber = span.SortNumber,
                    PointsOfWire = pointsWire,
                    Tj = tJ,
                    Sigm0 = sigm0,
                    SagBig = sagSmall,
                    SagSmall = sagBig,
                    SagMax = sagMax,
                    HgroundMin = hMin.HMin,
                    AllowableDistanceGround = span.AllowableDistanceGround
                };
                res.ID = span.ID;
                
                // BarrierMinID is the key with the smallest distance; for example, distances {A:
                // 7.2, B: 5.1} give B. With no barriers the field is left unset.
                if (res.PointsOfWire != null && res.PointsOfWire.DistancesOfBarrier.Count > 0)
                {
                    res.BarrierMinID = res.PointsOfWire.DistancesOfBarrier.OrderBy(b => b.Value).FirstOrDefault().Key;     
                }
     
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Success;
                    logStr.Message = "Результат: " + logStr.GetStringValue();
                    _logger.UpdateResultCalculation(guid, logStr);
                }

                return res;
            }
            catch (Exception ex)
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Error;
                    logStr.Message = ex.GetDescription();
                }
                throw;
            }
            finally
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    _logger.UpdateResultCalculation(guid, logStr);
                }
            }
        }

        /// <summary>
        /// Получить точки провода в пролёте
        /// </summary>
        /// <param name="span">Пролёт</param>
        /// <param name="tAir">Температура воздуха по умолчанию взятся из span</param>
        /// <param name="current">Величина тока по умолчанию взятся из span</param>
        /// <param name="defaultCondition">Если false - то параметры ветра не учитываются</param>
        /// <returns>Объект типа WireCalcPoints, содержащий информацию о точках провода</returns>
        public IWirePoints GetWirePoints(ISpan span, float? tAir = null, float? current = null, bool defaultCondition = false)
        {
            // Builds the full wire profile and the distance to each barrier. Missing air
            // temperature or current falls back to the span's values, and defaultCondition chooses
            // whether the wire temperature is recomputed.
            var guid = Guid.NewGuid();
            var logStr = new ApiLog
            {
                Method = nameof(GetWirePoints),
                CalculationTime = DateTime.Now.ToUniversalTime(),
                Result = EResultCalculation.Before
            };

            try
            {
                try
                {
                    if (_logger.Level != ELogLevel.SwitchOff)
                    {
                        var spanStr = JsonConvert.SerializeObject(span, Formatting.Indented,
                            new JsonSerializerSettings()
                            {
                                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                            });
                        logStr.Parametrs = string.Format(
                            "tAir:{0}; current:{1}; span:{2}", tAir, current, spanStr);
                        guid = _logger.AddCalculation(logStr).Result;
                        _api = new CalculatePart.MethodsAPI(guid, _logger);
                    }
                    else _api = new CalculatePart.MethodsAPI(Guid.Empty, _logger);
                }
                catch
                {
                }

                var result = new WirePoints();
                var deltaH = _api.Wires.DeltaHWire(span.Altitude1, span.HeightSupport1,
                    span.Altitude2, span.HeightSupport2);
                // A null argument falls back to the span's own air temperature or current; an
                // explicit value, zero included, is kept.
                if (tAir == null)
                    tAir = span.Condition.AirTemperature;
                if (current == null)
                    current = span.Condition.TheCurent;
           
                var wire = span.Wire;
                var specificMass = wire.SpecificMassAluminium + wire.SpecificMassSteel;
                var s = wire.SquareAluminiumRated + wire.SquareSteelRated;
                
                var condition = span.Condition;
                var windSpeed = condition.WindSpeed;
                var windDirection = condition.WindDirection;
                var tWire = condition.WireTemperature;
                // default for float? is null, and neither branch below assigns a value, so the
                // later check always takes the tension from GetTensionWire.
                float? sigm0 = default;
                // When defaultCondition is false, the wire temperature is recomputed for still air
                // (wind 0, direction 90) at tAir and the chosen current. When it is true, the
                // span's stored WireTemperature is used as is.
                if (!defaultCondition)
                {
                    sigm0 = null;
                    windSpeed = 0;
                    windDirection = 90;
                    tWire = _api.Wires.TemperatureWire(tAir.Value, windSpeed, windDirection, current.Value, span);
                }

                var gamma0 = _api.Gamma.Ga1n(specificMass, s);
                float gamma;
                // gamma is built from span.Condition's wind even when defaultCondition is false.
                // The zeroed locals only feed the temperature calculation above.
                if (span.Condition.WindSpeed > 0)
                {
                    var gamma1 = _api.Gamma.Ga1n(specificMass, s);
                    var gamma4 =
                        _api.Gamma.Ga4n(
                            vWind: span.Condition.WindSpeed, dWind: span.Condition.WindDirection,
                            diameterWire: span.Wire.DiameterWire, squareWire: s, lengthSpan: span.LengthSpan);
                    gamma = _api.Gamma.Ga6n(gamma1, gamma4);
                }
                else
                    gamma = _api.Gamma.Ga1n(specificMass, s);

                // GetTensionWire is a logged public call, so from here on _api is the instance it
                // created when logging is on.
                if (sigm0 is null or 0)
                {
                    sigm0 = GetTensionWire(span.Condition.WireTemperature, span);
                    if(sigm0 is null)
                        throw new Exception("Ошибка вычисления sigm0, значение не определено");
                }

                // SigmaR carries the tension from the condition's stored wire temperature to
                // tWire, and sigmR then drives every geometric step below.
                var sigmR = _api.Sigms.SigmaR(sigm0.Value, gamma, condition.WireTemperature, gamma0,
                    tWire, span.LengthSpan, deltaH, span.Wire);
                

                var x1 = 0.0f;
                var x2 = 0.0f;
                var length = span.LengthSpan;
                _api.LengthSpans.LengthEqSpan(gamma0, sigmR, length, deltaH, ref x2, ref x1);
                
                var sagBig = _api.Sags.Sag(sigmR, gamma0, x1);
                var sagSmall = _api.Sags.Sag(sigmR, gamma0, x2);
                var distanceByXMaxSag = _api.Sags.XForSag(span.LengthSpan, x2);
                
                var sagMax = _api.Sags.MaxSagByX(distanceByXMaxSag, x2, length, sagBig, sagSmall, gamma0, sigmR);
               
                // Unlike CalculateMechAll, this method always builds the point list.
                result = _api.Points.GetAllPoints(span.Reliefs,sigmR, gamma0, length, x1, x2,deltaH,
                    span.Altitude1,span.HeightSupport1,span.Altitude2,span.HeightSupport2,  sagBig, sagSmall, sagMax);
                
                // Every barrier gets an entry: it is added with 0 when the point set has none,
                // then overwritten by the single-barrier overload of GetDistanceToBarriers. Two
                // barriers sharing an ID end with the later one's value.
                foreach (var barrier in span.Barriers)
                {
                    if (!result.DistancesOfBarrier.ContainsKey(barrier.ID))
                    {
                        result.DistancesOfBarrier.Add(barrier.ID,0);
                    }
                    distanceByXMaxSag = barrier.Distance - x2/2;
                    result.DistancesOfBarrier[barrier.ID] = _api.Points.GetDistanceToBarriers(barrier, span.Reliefs, sagBig, sagSmall, x1, x2, gamma0, sigmR, span.HeightSupport1, span.HeightSupport2, span.Altitude1, span.Altitude2);
                }
               
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Success;
                    logStr.Message = "Результат: " + result.GetStringValue();
                    _logger.UpdateResultCalculation(guid, logStr);
                }

                return result;
            }
            catch (Exception ex)
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Error;
                    logStr.Message = ex.GetDescription();
                }

                throw ex;
            }
            finally
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    _logger.UpdateResultCalculation(guid, logStr);
                }
            }
        }
        
        /// <summary>
        /// Получить тяжение провода в пролёте
        /// </summary>
        /// <param name="tWire">Температура провода</param>
        /// <param name="span">Обхект типа spansContract</param>
        /// <returns>Тяжение провода</returns>
        public float? GetTensionWire(float tWire, ISpan span)
        {
            // Starting tension of the span from its measurement data. Only the one-point case is
            // calculated here.
            var guid = Guid.NewGuid();
            var logStr = new ApiLog
            {
                Method = nameof(GetTensionWire),
                CalculationTime = DateTime.Now.ToUniversalTime(),
                Result = EResultCalculation.Before
            };

            try
            {
                try
                {
                    if (_logger.Level != ELogLevel.SwitchOff)
                    {
                        var spanStr = JsonConvert.SerializeObject(span, Formatting.Indented,
                            new JsonSerializerSettings()
                            {
                                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                            });
                        logStr.Parametrs = "tWire:" + tWire.ToString() + "; span:" + spanStr;
                        guid = _logger.AddCalculation(logStr).Result;
                        _api = new CalculatePart.MethodsAPI(guid, _logger);
                    }
                    else _api = new CalculatePart.MethodsAPI(Guid.Empty, _logger);
                }
                catch
                {
                }

                var condition = span.Condition;
                float result = 0.0f;

                // Exactly one measuring point is required. Zero points, or two or more, throw, and
                // the message names the two-point case.
                if (condition.PointsBuildingSpan.Count == 1)
                {
                    // SigmaR0 works from the whole span, measuring point included. The value is
                    // returned as a float and never as null, although the return type allows null.
                    result = _api.Sigms.SigmaR0(span);
                }
                else
                    throw new Exception("Расчёт по двум точкам замера не реализован");

                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Success;
                    logStr.Message = "Результат: " + result.GetStringValue();
                    _logger.UpdateResultCalculation(guid, logStr);
                }

                return result;
            }
            catch (Exception ex)
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Error;
                    logStr.Message = ex.GetDescription();
                }

                throw ex;
            }
            finally
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    _logger.UpdateResultCalculation(guid, logStr);
                }
            }
        }

        /// <summary>
        /// Вычислить параметры условной точки наблюдения в середине пролёта, на основе двух измерений
        /// </summary>
        /// <returns>Объект типа PointMeasuring, содержащий информацию о точке наблюдения</returns>
        public IPointMeasuring CalculateMiddlePoint(ISpan span)
        {
            // Fits a tension to each measured wire point by a step search, averages the tensions,
            // and returns a synthetic measuring point at mid-span.
            var guid = Guid.NewGuid();
            var logStr = new ApiLog
            {
                Method = nameof(CalculateMiddlePoint),
                CalculationTime = DateTime.Now.ToUniversalTime(),
                Result = EResultCalculation.Before
            };

            try
            {
                try
                {
                    if (_logger.Level != ELogLevel.SwitchOff)
                    {
                        var spanStr = JsonConvert.SerializeObject(span, Formatting.Indented,
                            new JsonSerializerSettings()
                            {
                                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                            });
                        logStr.Parametrs = "span:" + spanStr;
                        guid = _logger.AddCalculation(logStr).Result;
                        _api = new CalculatePart.MethodsAPI(guid, _logger);
                    }
                    else _api = new CalculatePart.MethodsAPI(Guid.Empty, _logger);
                }
                catch
                {
                }

                var wire = span.Wire;
                var condition = span.Condition;

                var deltaH = _api.Wires.DeltaHWire(span.Altitude1, span.HeightSupport1,
                    span.Altitude2, span.HeightSupport2);
                var s = wire.SquareAluminiumRated + wire.SquareSteelRated;
                var specificMass = wire.SpecificMassAluminium + wire.SpecificMassSteel;
                // Only the own-weight load is used; wind plays no part in this fit.
                var gamma = _api.Gamma.Ga1n(specificMass, s);

                // hMin is the lower of the two ground altitudes at the supports and is the
                // reference level for the measured heights.
                var hMin = span.Altitude2 > span.Altitude1 ? span.Altitude1 : span.Altitude2;
                float sigmCalc;
                float sigm0Avg = 0.0f;
                float x2 = 0;
                float x1 = 0;
                // Вычисляем sigm
                foreach (var pointMeasuring in condition.PointsBuildingSpan.OrderBy(x => x.Distance))
                {
                    // appH is the height the trial tension predicts at the point, and ah is the
                    // measured wire height above hMin. For example, a point at 12 m height on 105
                    // m ground with hMin 100 gives ah = 17.
                    float appH = 0;
                    float ah = pointMeasuring.Height + pointMeasuring.Altitude - hMin;
                    // The search starts at tension 5 with a step of -0.1. It stops when predicted
                    // and measured heights agree within 0.001 or after 1,000,000 iterations, and
                    // it throws once the tension passes 50000.
                    float sigmN = 5;
                    var sigmnErr = -0.1f;
                    var counter = 0;
                    while (Math.Abs(ah - appH) > 0.001f && counter < 1000000)
                    {
                        // Geometry is redone on every step because x1, x2 and both sags depend on
                        // the trial tension.
                        _api.LengthSpans.LengthEqSpan(gamma, sigmN, span.LengthSpan, deltaH, ref x2, ref x1);
                        var sagMax = _api.Sags.Sag(sigmN,gamma, x2);
                        var sagMin = _api.Sags.Sag(sigmN,gamma, x1);
                        // x is the point's distance from support 1 shifted by half of x2; it is
                        // the coordinate passed to Yx.
                        var x = -x2/2 + pointMeasuring.Distance;
                        float h1 = 0;
                        // h1 is subtracted from the curve value. It uses support 2 and the small
                        // sag when altitude 1 is higher, otherwise support 1 and the large sag.
                        if (span.Altitude1 > span.Altitude2)
                            h1 = sigmN / gamma + sagMin - span.HeightSupport2;
                        else
                            h1 = sigmN / gamma + sagMax - span.HeightSupport1;
                        // The step is applied before the new prediction, so appH always belongs to
                        // the updated sigmN.
                        sigmN += sigmnErr;
                        appH = _api.Axes.Yx(x, gamma, sigmN) - h1;
                        // When the prediction crosses the target, the step reverses and shrinks
                        // tenfold. -0.1 becomes +0.01 once appH falls below ah, then -0.001 once
                        // it rises above it, and so on, closing in on the tension.
                        if (appH > ah && sigmnErr > 0)
                            sigmnErr *= -0.1f;
                        if (appH < ah && sigmnErr < 0)
                            sigmnErr *= -0.1f;
                        if (sigmN > 50000)
                            throw new Exception("Ошибка в итерационном методе, значение GetSigmaTwoPoint > 50000");
                        counter++;
                    }

                    // Hitting the counter limit means the loop ended without meeting the 0.001
                    // tolerance.
                    if (counter == 1000000)
                        throw new Exception("Ошибка в итерационном методе, значение GetSigmaTwoPoint, не удалось расчитать начальное напряжение");
                    sigm0Avg += sigmN;
                }

                // Average tension over all points; two points converging at 60 and 64 give 62.
                // With no points this is 0f/0, which gives NaN.
                sigmCalc = sigm0Avg / condition.PointsBuildingSpan.Count;

                // x1 and x2 still hold the values from the last iteration for the last point; they
                // are not recomputed for the averaged tension.
                var sagBig = _api.Sags.Sag(sigmCalc, gamma, x2);
                var sagSmall = _api.Sags.Sag(sigmCalc, gamma, x1);
                float h = 0;
                if (span.Altitude1 > span.Altitude2)
                    h = sigmCalc / gamma + sagSmall - span.HeightSupport2;
                else
                    h = sigmCalc / gamma + sagBig - span.HeightSupport1;
                // The curve is evaluated at (x2 - length)/2, and the ground altitude at mid-span
                // comes from the relief. The returned point sits at half the span length, and its
                // Height is the wire height above that ground.
                var y = _api.Axes.Yx((x2 - span.LengthSpan) / 2, gamma, sigmCalc);
                var altitudeMiddle = _api.Axes.yEarthMiddle(span.Reliefs, span.Altitude1, span.Altitude2, span.LengthSpan);
                return new PointMeasuring
                {
                    Altitude = altitudeMiddle,
                    Distance = span.LengthSpan / 2,
                    Height = y - h
                };
            }
            catch (Exception ex)
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Error;
                    logStr.Message = ex.GetDescription();
                }

                throw ex;
            }
            finally
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    _logger.UpdateResultCalculation(guid, logStr);
                }
            }
        }

        /// <summary>
        /// Расчётыы пролёта
        /// </summary>
        public ICalcSpan CalculateSpan(ISpan span, IConditionPoints condition = null)
        {
            // Full assessment of one span: wire temperature, tension, temperature and current
            // limits, the clearance status to ground and barriers, and a pass or fail flag. It
            // writes WireTemperature and Sigm0 into the caller's span.Condition and calls the
            // public GetTensionWire and CalculateMechAll along the way.
            var guid = Guid.NewGuid();
            var logStr = new ApiLog
            {
                Method = nameof(CalculateSpan),
                CalculationTime = DateTime.Now.ToUniversalTime(),
                Result = EResultCalculation.Before
            };

            try
            {
                try
                {
                    if (_logger.Level != ELogLevel.SwitchOff)
                    {
                        var spanStr = JsonConvert.SerializeObject(span, Formatting.Indented,
                            new JsonSerializerSettings()
                            {
                                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                            });
                        logStr.Parametrs = "span:" + spanStr;
                        guid = _logger.AddCalculation(logStr).Result;
                        _api = new CalculatePart.MethodsAPI(guid, _logger);
                    }
                    else if(_api is null) _api = new CalculatePart.MethodsAPI(Guid.Empty, _logger);
                }
                catch
                {
                }

                // IsGoodCondition starts true and is only cleared by the clearance checks near the
                // end.
                var res = new ResSpan
                {
                    ID = span.ID,
                    SortNumber = span.SortNumber,
                    IsGoodCondition = true
                };

                var wire = span.Wire;
                
                // рассчитываем нагрев
                float addTKz = 0;
                // With a local overheating value set, the wire temperature under current
                // conditions is written into span.Condition and must not exceed that value. The
                // difference addTKz is later taken off both temperature limits; for example, wire
                // 60 and local 75 give addTKz = 15.
                if (span.Condition.LocalOverheating != null)
                {
                    span.Condition.WireTemperature = _api.Wires.TemperatureWire(span.Condition.AirTemperature, span.Condition.WindSpeed, span.Condition.WindDirection, span.Condition.TheCurent, span, null);
                    if (span.Condition.LocalOverheating.Value < span.Condition.WireTemperature)
                    {
                        throw new Exception("температура в месте локального перегрева выше расчетной температуры провода");
                    }   
                    addTKz = span.Condition.LocalOverheating.Value - span.Condition.WireTemperature;
                }

                // Устанавливаем sigm0
                var sigmA = GetTensionWire(span.Condition.WireTemperature, span);
                // The tension is stored on the caller's span.Condition, where the zero-current
                // clearance check below reads it. A null from GetTensionWire would be stored as 0.
                span.Condition.Sigm0 = sigmA ?? 0;
                 
                // condition is the worst-case set passed in by line-level callers. When it is
                // absent, the span's own condition is used for the limit, current and clearance
                // steps.
                if (condition == null)
                    condition = span.Condition;
                
                // The wire temperature is recalculated with span.Condition passed as the condition
                // argument and written back to the span, replacing any value set above; res.Tpro
                // records it.
                span.Condition.WireTemperature = _api.Wires.TemperatureWire(span.Condition.AirTemperature, span.Condition.WindSpeed, span.Condition.WindDirection, span.Condition.TheCurent, span, span.Condition);
              
               
                res.Tpro = span.Condition.WireTemperature;
                
                var deltaH = _api.Wires.DeltaHWire(span.Altitude1, span.HeightSupport1, span.Altitude2, span.HeightSupport2);
                
                var s = wire.SquareAluminiumRated + wire.SquareSteelRated;
                var specificMass = wire.SpecificMassAluminium + wire.SpecificMassSteel;
                // Same split as in CalculateMechAll: gamma0 is weight only, and gamma adds wind
                // when WindSpeed is positive.
                float gamma0 = _api.Gamma.Ga1n(specificMass, s);

                float gamma;
                if (span.Condition.WindSpeed > 0)
                {
                    var gamma1 = _api.Gamma.Ga1n(specificMass, s);
                    var gamma4 =
                        _api.Gamma.Ga4n(
                            vWind: span.Condition.WindSpeed, dWind: span.Condition.WindDirection,
                            diameterWire: span.Wire.DiameterWire, squareWire: s, lengthSpan: span.LengthSpan);
                    gamma = _api.Gamma.Ga6n(gamma1, gamma4);
                }
                else
                    gamma = _api.Gamma.Ga1n(specificMass, s);

                float i1, temperWireToGround; 
                
 
                // Returns the ground status, and through i1 and temperWireToGround the values
                // stored as ItoGround and TemperWireToGround.
                var maxGroundTemperatur = _api.Mechs.MaxWireTemperatureBySize(gamma0, gamma, deltaH, span, out i1,
                    out temperWireToGround, condition);
                
                 res.StatusGround = maxGroundTemperatur;
                 res.TemperWireToGround = temperWireToGround;
                 res.ItoGround = i1;
                 
                 // Statuses 1 and 2 replace both values with the markers +1e6 and -1e6.
                 // CalculateTerminalEquipment and CalculateLineEx test against these markers
                 // rather than against real temperatures.
                 if (res.StatusGround == 1)
                 {
                     res.TemperWireToGround = 1e6f;
                     res.ItoGround = 1e6f;
                 }

                 if (res.StatusGround == 2)
                 {
                     res.TemperWireToGround = -1e6f;
                     res.ItoGround = -1e6f;
                 }

                 res.InterResults.Tg_DeltaH = deltaH;
                 res.InterResults.Tg_gamma = gamma0;
                 res.InterResults.Tg_Iwire = res.ItoGround;
                 
                 // The per-barrier results become res.Barriers. The defaults below assume status 2
                 // with +1e6 values until the lowest barrier status decides.
                 var maxBarrierTemperatur = _api.Mechs.BarrierBySize(gamma0, gamma, deltaH, span, out var ip, condition);
                 res.Barriers = maxBarrierTemperatur;
                 res.StatusBarrier = 2;
                 res.ItoBarrier = 1e6f;
                 res.TemperWireToBarrier = 1e6f;
                 var barrierMinState = 2;
                
                 // The lowest StatusBarrier across all barriers governs. With no barriers,
                 // barrierMinState stays 2 and falls through to the last branch.
                 var firstBarrier = maxBarrierTemperatur.OrderBy(x => x.StatusBarrier).FirstOrDefault();
                 if (firstBarrier != null)
                 {
                     barrierMinState = firstBarrier.StatusBarrier;
                 }
                 // The lowest status maps as follows. -1 gives status 2 with -1e6 markers. 0 gives
                 // status 0 with the smallest Itp and the smallest Tdp among status-0 barriers,
                 // each chosen separately, so they may come from different barriers. Any other
                 // value, 1 or 2, gives status 1 with +1e6 markers.
                 if (barrierMinState == -1)
                 {
                     res.StatusBarrier = 2;
                     res.ItoBarrier = -1e6f;
                     res.TemperWireToBarrier = -1e6f;
                 }
                 else if (barrierMinState == 0)
                 {
                     res.StatusBarrier = 0;
                     res.ItoBarrier = 0;
                     res.TemperWireToBarrier = 0;
                     var firstorDefaultItp = maxBarrierTemperatur.Where(x => x.StatusBarrier == 0).OrderBy(x => x.Itp).FirstOrDefault();
                     if (firstorDefaultItp != null)
                         res.ItoBarrier = firstorDefaultItp.Itp.GetValueOrDefault();

                     var firstorDefaultTdp = maxBarrierTemperatur.Where(x => x.StatusBarrier == 0).OrderBy(x => x.Tdp).FirstOrDefault();
                     if (firstorDefaultTdp != null)
                         res.TemperWireToBarrier = firstorDefaultTdp.Tdp.GetValueOrDefault();
                 }
                 else
                 {
                     res.StatusBarrier = 1;
                     res.ItoBarrier = 1e6f;
                     res.TemperWireToBarrier = 1e6f;
                 }
                 
                 // Both limits come from the wire and are lowered by addTKz, so with addTKz = 15 a
                 // limit of 90 becomes 75.
                 res.Tmd = _api.Wires.GetMaxTemperatureWire(wire) - addTKz;
                 res.PTmdd = _api.Wires.GetPermissibleTemperatureWire(wire) - addTKz;
                 
                 res.InterResults.Tgabar = res.TemperWireToGround;
                 res.InterResults.Tad = res.Tmd;
                 res.InterResults.Subresults.Add(new CalcIntermediate()
                 {
                     Name = @"Аварийно допустимая температура провода по условию механической прочности провода",
                     Value = res.Tmd,
                     Format = "N1",
                     Info = @"ГОСТ 839"
                 });
                 res.InterResults.Tdd = res.PTmdd;
                 res.InterResults.Subresults.Add(new CalcIntermediate()
                 {
                     Name = @"Длительно допустимая температура провода",
                     Value = res.PTmdd,
                     Format = "N1",
                     Info = @"ПУЭ 6 издание п.1.3.22"
                 });
                 // ic and eme are created first so the same objects can be passed to
                 // CalculateCurrentBase and then labelled and added to the subresults. They are
                 // added even when the ice branch skips the current calls.
                 var ic = new CalcIntermediate();
                 var eme = new CalcIntermediate();
                 // Currents are computed only without ice, meaning both wall thickness and
                 // specific weight are below 0.001; otherwise both are 0. The per-wire value is
                 // multiplied by CountWire, so two wires at 400 A give 800 A.
                 if (span.Condition.WallIce < 0.001f && span.Condition.SpecificWeightIce < 0.001f)
                 {
                     res.Imd = span.CountWire *
                               _api.Currents.CalculateCurrentBase(span, res.Tmd, null, default,
                                   condition,
                                   eme);
                     res.Imdd = span.CountWire *
                                _api.Currents.CalculateCurrentBase(span, res.PTmdd, default,
                                    default, condition, ic);
                 }
                 else
                 {
                     res.Imd = 0;
                     res.Imdd = 0;
                 }

                 ic.Name = "Длительно допустимый ток";
                 ic.Value = res.Imdd;
                 ic.Format = "N2";
                 ic.Info = @"Расчётная величина, монография с. 7";
                 res.InterResults.Subresults.Add(ic);
                 eme.Name = "Аварийно допустимый ток";
                 eme.Value = res.Imd;
                 eme.Format = "N2";
                 eme.Info = @"Расчётная величина, монография с. 7";
                 res.InterResults.Subresults.Add(eme);
                 
                var mech = new ResSpan
                 {
                     ID = span.ID,
                     SortNumber = span.SortNumber
                 };
                 // CalculateMechAll runs at air temperature when wall ice exceeds 0.1, and at
                 // res.Tpro otherwise. It replaces _api when logging is on, so the clearance
                 // checks below use its instance.
                 if (span.Condition.WallIce > 0.1)
                 {
                     mech = CalculateMechAll(span.Condition.AirTemperature, span, condition : span.Condition);
                 }
                 else
                 {
                     mech = CalculateMechAll(res.Tpro, span, condition : span.Condition);
                 }
 
                 // Hgbar is filled for every barrier, but only barriers with an allowable distance
                 // compete for BarrierMinID, won by the smallest Hgbar. The dictionary indexer
                 // throws if a barrier from BarrierBySize has no entry in the mechanical result.
                 var imin = float.MaxValue;
                if (mech.PointsOfWire != null)
                {
                    foreach (var b in res.Barriers)
                    {
                        b.Hgbar = mech.PointsOfWire.DistancesOfBarrier[b.ID];
                        if (b.AllowableDistanceBarrier != null && imin > b.Hgbar)
                        {
                            imin = b.Hgbar;
                            res.BarrierMinID = b.ID;
                        }
                    }
                }
                 

                res.HgroundMin = mech.HgroundMin;
                res.SagMax = mech.SagMax;
                res.Sigm0 = mech.Sigm0;
                res.Tj = mech.Tj;
                res.AllowableDistanceGround = span.AllowableDistanceGround;

                // AllowableVoltage is half the braking force per total rated area, and
                // AllowableMaxVoltage is half the braking force itself. For example, 50000 over an
                // area of 200 gives 125.
                res.AllowableVoltage = wire.BrakingForce / (wire.SquareAluminiumRated + wire.SquareSteelRated) / 2f;
                res.AllowableMaxVoltage = wire.BrakingForce / 2f;

                //условие на минимальные расстояния до земли и до препятствий
                var tWire0 = _api.Wires
                    .TemperatureWire(condition.AirTemperature, condition.WindSpeed, condition.WindDirection, 0, span, condition);
                // The clearance check uses the wire temperature at zero current under condition.
                // SigmaR carries the stored Sigm0 from the span's wire temperature to that
                // zero-current temperature.
                var sigm0R = _api.Sigms.SigmaR(span.Condition.Sigm0, gamma, span.Condition.WireTemperature, gamma0, tWire0, span.LengthSpan, deltaH, span.Wire);

                float x1 = 0;
                float x2 = 0;
                // Same ref order as elsewhere: x2 is written first, and y1 comes from x1 and y2
                // from x2.
                _api.LengthSpans.LengthEqSpan(gamma0, sigm0R, span.LengthSpan, deltaH, ref x2, ref x1);

                float y1 = _api.Sags.Sag(sigm0R, gamma0, x1);
                float y2 = _api.Sags.Sag(sigm0R, gamma0, x2);

               

                // With I0 norming, the ground height at zero current is measured directly against
                // the allowable distance. With any other norming, only the ground status decides,
                // and status 2 fails.
                if (span.CurrentNorming == EDistanceCurrentNorming.I0)
                {
                    var minh = _api.Spans.MinToGround(gamma0, sigm0R, y1, y2, x1, x2, span);
                    if (minh.HMin < span.AllowableDistanceGround)
                         res.IsGoodCondition = false;
                }
                else if (res.StatusGround == 2) 
                {
                    res.IsGoodCondition = false;
                }

                // Barriers normed at Imax are judged by status alone, and status 2 on any one of
                // them clears the flag.
                if (res.IsGoodCondition)
                {
                    foreach (var b in res.Barriers)
                    {
                        if (b.CurrentNorming == EDistanceCurrentNorming.Imax)
                        {
                            if (b.StatusBarrier == 2)
                            {
                                res.IsGoodCondition = false;
                                break;
                            }
                        }
                    }
                }

                // Barriers normed at I0 are measured at the zero-current sag. One without an
                // allowable distance never fails, since a comparison with a null allowable value
                // is false.
                if (res.IsGoodCondition)
                {
                    foreach (var b in span.Barriers)
                    {
                        if (b.CurrentNorming == EDistanceCurrentNorming.I0)
                        {
                            float hTB = _api.Points.GetDistanceToBarriers(b,span.Reliefs,y1,y2,x1,x2,gamma0,sigm0R,span.HeightSupport1,span.HeightSupport2, span.Altitude1, span.Altitude2); 
                                
                            if (hTB < b.AllowableDistanceBarrier && b.AllowableDistanceBarrier != null)
                            {
                                res.IsGoodCondition = false;
                                break;
                            }
                        }
                    }
                }

                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Success;
                    logStr.Message = "Результат: " + res.GetStringValue();
                    _logger.UpdateResultCalculation(guid, logStr);
                }

                return res;
            }
            catch (Exception ex)
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Error;
                    logStr.Message = ex.GetDescription();
                }

                throw ex;
            }
            finally
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    _logger.UpdateResultCalculation(guid, logStr);
                }
            }
        }

        /// <summary>
        /// Расчёт линии
        /// </summary>
        public ICalcLine CalculateLine(IEnumerable<ISpan> spans)
        {
            // Computes every span of a line under that span's own worst conditions and collects
            // the results in SortNumber order.
            ICalcLine result = new LineCalcContract();

            var guid = Guid.NewGuid();
            var logStr = new ApiLog
            {
                Method = nameof(CalculateLine),
                CalculationTime = DateTime.Now.ToUniversalTime(),
                Result = EResultCalculation.Before
            };

            try
            {
                try
                {
                    if (_logger.Level != ELogLevel.SwitchOff)
                    {
                        var spanStr = JsonConvert.SerializeObject(spans, Formatting.Indented,
                            new JsonSerializerSettings()
                            {
                                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                            });
                        logStr.Parametrs = "spans:" + spanStr;
                        guid = _logger.AddCalculation(logStr).Result;
                        _api = new CalculatePart.MethodsAPI(guid, _logger);
                    }
                    else _api = new CalculatePart.MethodsAPI(Guid.Empty, _logger);
                }
                catch
                {
                }

                var newSpans = new List<ICalcSpan>();

                foreach (var span in spans.OrderBy(x => x.SortNumber))
                {
                    //условия расчета, вычисляются по условиям расчета пролета (если не задано, то 45гр.С, 0 км/ч, 90 град., 50Гц) 
                    var condition = Condition.WorstConditions(span.TemperatureNorming, span.TemperatureNormingValue);
                   // CalculateSpan either returns a result or throws, so one failing span aborts
                   // the whole line. The SpanError branch is taken only for a null result.
                   var res = CalculateSpan(span, condition);
                   if (res != null)
                   {
                       newSpans.Add(res);   
                   }
                   else
                   {
                       result.SpanError.Add(span.ID);
                   }
                }

                result.Spans = newSpans.OrderBy(s => s.SortNumber);


                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Success;
                    logStr.Message = "Результат: " + result.GetStringValue();
                    _logger.UpdateResultCalculation(guid, logStr);
                }
                return result;
            }
            catch (Exception ex)
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Error;
                    logStr.Message = ex.GetDescription();
                }

                throw ex;
            }
            finally
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    _logger.UpdateResultCalculation(guid, logStr);
                }
            }

            
        }
        
        
        /// <summary>
        /// Расчёт линии
        /// </summary>
        /// <param name="lines"></param>
        public ICalcLine[] CalculateGroupLine(ILine[] lines)
        {
            // Runs the per-span calculation of CalculateLine for each line in an array and returns
            // one result per line, in input order.
            IList<ICalcLine> result = new List<ICalcLine>();

            var guidMain = Guid.NewGuid();
            var logStr = new ApiLog
            {
                Method = nameof(CalculateLine),
                CalculationTime = DateTime.Now.ToUniversalTime(),
                Result = EResultCalculation.Before
            };

            try
            {
                try
                {
                    if (_logger.Level != ELogLevel.SwitchOff)
                    {
                        var spanStr = JsonConvert.SerializeObject(lines, Formatting.Indented,
                            new JsonSerializerSettings()
                            {
                                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                            });
                        logStr.Parametrs = "lines:" + spanStr;
                        guidMain = _logger.AddCalculation(logStr).Result;
                        // In OnlyAPI mode the shared logger is switched off once the group record
                        // exists, so the nested CalculateSpan calls write no records of their own.
                        // The level is not restored, so this method's finally block and later
                        // calls on the same logger see SwitchOff.
                        if (_logger.Level == ELogLevel.OnlyAPI)
                        {
                            _logger.Level = ELogLevel.SwitchOff;
                        }
                        
                        _api = new CalculatePart.MethodsAPI(guidMain, _logger);
                    }
                    else _api = new CalculatePart.MethodsAPI(Guid.Empty, _logger);
                }
                catch
                {
                }

                // Lines are processed in array order and spans within each line by SortNumber. As
                // in CalculateLine, any exception from a span ends the whole group.
                foreach (var line in lines)
                {
                    ICalcLine calcLine = new LineCalcContract();
                    calcLine.Name = line.Name;
                    calcLine.VoltageClassName = line.VoltageClassName;
                    var newSpans = new List<ICalcSpan>();
                    foreach (var span in line.Spans.OrderBy(x => x.SortNumber))
                    {
                        //условия расчета, вычисляются по условиям расчета пролета (если не задано, то 45гр.С, 0 км/ч, 90 град., 50Гц) 
                        var condition = Condition.WorstConditions(span.TemperatureNorming, span.TemperatureNormingValue);
                        var res = CalculateSpan(span, condition);
                        if (res != null)
                        {
                            newSpans.Add(res);
                        }
                        else
                        {
                            calcLine.SpanError.Add(span.ID);
                        }
                    }

                    calcLine.Spans = newSpans.OrderBy(s => s.SortNumber);
                    result.Add(calcLine);
                }
               
                return result.ToArray();
            }
            catch (Exception ex)
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Error;
                    logStr.Message = ex.GetDescription();
                }

                throw ex;
            }
            finally
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    _logger.UpdateResultCalculation(guidMain, logStr);
                }
            }
        }

        /// <summary>
        /// Расчет оконечного оборудования
        /// </summary>
        public ICalcTerminal CalculateTerminalEquipment(ILine line, ECalculateMinCurrentMode calcMode = ECalculateMinCurrentMode.Result)
        {
            // Builds the current table for a line. For each current type and enum temperature it
            // finds the span whose current limits the line, then adds rows for the line's designed
            // terminal equipment. calcMode picks which current sources are used.
            var guid = Guid.NewGuid();
            var logStr = new ApiLog
            {
                Method = nameof(CalculateLine),
                CalculationTime = DateTime.Now.ToUniversalTime(),
                Result = EResultCalculation.Before
            };
            try
            {
                try
                {
                    if (_logger.Level != ELogLevel.SwitchOff)
                    {
                        var spanStr = JsonConvert.SerializeObject(line, Formatting.Indented,
                            new JsonSerializerSettings()
                            {
                                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                            });
                        logStr.Parametrs = "spans:" + spanStr;
                        guid = _logger.AddCalculation(logStr).Result;
                        _api = new CalculatePart.MethodsAPI(guid, _logger);
                    }
                    else _api = new CalculatePart.MethodsAPI(Guid.Empty, _logger);
                }
                catch
                {
                }


                // Count() enumerates the span sequence, so an empty line is rejected before any
                // span is computed.
                if (line.Spans.Count() == 0)
                {
                    throw new InvalidModelCalculationException("У линии нет ни одного пролета");
                }
                
                var result = new ResTerminalEquipment();

                result.Name = line.Name;
                result.From = $"ПС {line.VoltageClassName} кВ " + line.From;
                result.To = $"ПС {line.VoltageClassName} кВ " + line.To;

                // idMinCont ends as the failing span (IsGoodCondition false) with the lowest
                // clearance temperature; it stays Guid.Empty when every span passes.
                var idMinCont = Guid.Empty;
                var permissibles = new Dictionary<Guid, float>();
                var allowables = new Dictionary<Guid, float>();
                var temperatures = new Dictionary<Guid, float>();
                var minCont = float.MaxValue;

                // The first pass computes every span once and stores, by span ID, its clearance
                // temperature and both temperature limits. The row loops below read these values
                // instead of repeating CalculateSpan.
                foreach (var s in line.Spans)
                {
                    try
                    {
                        var condition = Condition.WorstConditions(s.TemperatureNorming,s.TemperatureNormingValue);
                        var resSpan = CalculateSpan(s, condition );
                     // ts is the lower of the ground and barrier clearance temperatures, markers
                     // included; ground 85 and barrier 70 give 70.
                     var ts = resSpan.TemperWireToGround;
                     if (resSpan.TemperWireToBarrier < ts)
                         ts = resSpan.TemperWireToBarrier;
                     // Keyed by span ID: Add throws on a repeated ID, which ends the whole
                     // calculation.
                     permissibles.Add(resSpan.ID, ts);
                        allowables.Add(resSpan.ID, resSpan.PTmdd);
                        temperatures.Add(resSpan.ID, resSpan.Tmd);
                        if (!resSpan.IsGoodCondition && ts < minCont)
                        {
                            idMinCont = s.ID;
                            minCont = ts;
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }


                // One row comes from each pairing of current type and temperature value. Each
                // temperature value's description is parsed as its air temperature, and
                // float.Parse uses the current culture.
                var temps = Enum.GetValues(typeof(ETemperatureTerminal)).Cast<ETemperatureTerminal>().Distinct().ToArray();
                var types = Enum.GetValues(typeof(ETypeTerminalCurrent)).Cast<ETypeTerminalCurrent>().Distinct().ToArray();
                foreach (ETypeTerminalCurrent type in types)
                {
                    foreach (ETemperatureTerminal temp in temps)
                    {
                        var tempC = float.Parse(temp.GetDescription());
                        // The starting row carries float.MaxValue, so the first span always
                        // replaces it.
                        var minIdtn = new ResIdtnRow
                        {
                            Name = "не определен",
                            Count = 0,
                            Position = 0,
                            Group = 0,
                            Temperature = temp,
                            Current = float.MaxValue,
                            Type = ETypeTerminal.WireSpan,
                            TypeCurrent = type,
                            SpanName = "",
                            BadSpan = false
                        };
                        foreach (var span in line.Spans)
                        {
                            var condition = Condition.WorstConditions(span.TemperatureNorming,span.TemperatureNormingValue);
                            var isNormMarked = false;
                            if (span.ID == idMinCont)
                            {
                                isNormMarked = true;
                            }

                            var wire = span.Wire;
                            // The table current is looked up by the aluminium and steel areas
                            // joined with a slash, plus the wire type; areas 150 and 24 give the
                            // key 150/24.
                            var permissiblesCurrent = Const.CurrentPue7.GetCurrent(wire.SquareAluminiumRated + "/" + wire.SquareSteelRated, wire.TypeWire);
                            var coeff = Const.CurrentPue7.GetCoeff(float.Parse(temp.GetDescription()));
                            var idtnRow = new ResIdtnRow
                            {
                                Position = 0,
                                Name = span.CountWire <= 1 ? wire.NameWire : span.CountWire + "x" + wire.NameWire,
                                Type = ETypeTerminal.WireSpan,
                                Group = 0,
                                Temperature = temp,
                                Count = span.CountWire,
                                TypeCurrent = type,
                                SpanName = span.NumberSupport1 + "-" + span.NumberSupport2,
                                Current = permissiblesCurrent ?? 0,
                                BadSpan = isNormMarked
                            };
                           
                            float? resCurrent = null;
                            float? allowableCurrent = null;
                            float? defaultContCurrent = null;
                            // Pue mode takes the table current times CountWire, and times the
                            // temperature coefficient when one exists; 2 wires, coefficient 0.9
                            // and 500 A give 900 A. A missing table entry gives 0, because ??
                            // applies to the whole product.
                            if (calcMode == ECalculateMinCurrentMode.Pue || calcMode == ECalculateMinCurrentMode.Result)
                            {
                                if (coeff != null)
                                {
                                    var cur = span.CountWire * coeff.Value;
                                    idtnRow.Current = (resCurrent = (cur * permissiblesCurrent ?? 0)).Value;
                                }
                                else
                                {
                                    var cur = span.CountWire;
                                    idtnRow.Current = (resCurrent = (cur * permissiblesCurrent ?? 0)).Value;
                                }
                            }

                            // Mechanical mode uses the span's long-term limit PTmdd for the
                            // permissible type and its emergency limit Tmd otherwise. The current
                            // is computed at this air temperature.
                            if (calcMode == ECalculateMinCurrentMode.MechStrength || calcMode == ECalculateMinCurrentMode.Result)
                            {
                                var temperMechSpan = type == ETypeTerminalCurrent.Permissible
                                    ? allowables[span.ID]
                                    : temperatures[span.ID];
                                allowableCurrent = span.CountWire *
                                                  _api.Currents.CalculateCurrentBase(span, temperMechSpan, tempC,
                                                      default,
                                                      condition);
                                idtnRow.Current = allowableCurrent.Value;
                            }

                            // Distance mode turns the span's clearance temperature into a current.
                            // A real temperature above the air temperature gives the current at
                            // that temperature; one at or below it gives -1e6. Markers pass
                            // through as +1e6 or -1e6, and a span missing from the dictionary gets
                            // +1e6.
                            if (calcMode == ECalculateMinCurrentMode.Distance || calcMode == ECalculateMinCurrentMode.Result)
                            {
                                if (permissibles.TryGetValue(span.ID, out var temp1))
                                {
                                    if (temp1 > -1e6f && temp1 < 1e6f)
                                    {
                                        if (temp1 > tempC)
                                        {
                                            defaultContCurrent = span.CountWire * _api.Currents.CalculateCurrentBase(span, temp1, tempC, default,
                                                condition);
                                        }
                                        else
                                        {
                                            defaultContCurrent = -1e6f;
                                        }
                                    }
                                    else
                                    {
                                        if (temp1 >= 1e6f)
                                        {
                                            defaultContCurrent = 1e6f;
                                        }
                                        if (temp1 <= -1e6f)
                                        {
                                            defaultContCurrent = -1e6f;
                                        }
                                    }

                                    idtnRow.Current = defaultContCurrent.Value;
                                }
                                else
                                {
                                    idtnRow.Current = 1e6;
                                }
                            }

                            // Result mode starts from the mechanical current and lowers it to the
                            // distance current, or to 0 when that is zero or negative; the Pue
                            // value set above is overwritten. Mechanical 620 and distance 540 give
                            // 540, and distance -1e6 gives 0.
                            if (calcMode == ECalculateMinCurrentMode.Result)
                            {
                                var minimalCurrent = allowableCurrent.Value;
                                if (defaultContCurrent != null)
                                {
                                    if (defaultContCurrent.Value <= 0)
                                    {
                                        minimalCurrent = 0;
                                    }
                                    else
                                    {
                                        minimalCurrent = Math.Min(minimalCurrent, defaultContCurrent.Value);
                                    }
                                }
                                idtnRow.Current = minimalCurrent;
                            }
                            // Rounding to four decimals happens before the comparison, so
                            // near-equal currents tie. A tie goes to the span flagged as failing.
                            idtnRow.Current = Math.Round(idtnRow.Current, 4);
                            if ((idtnRow.Current < minIdtn.Current) ||
                                (idtnRow.Current == minIdtn.Current && idtnRow.BadSpan && !minIdtn.BadSpan))
                            {
                                minIdtn = idtnRow;
                            }
                        }
                        // One minimum row per type and temperature is added, naming the span that
                        // limits the line.
                        result.Terminals.Add(minIdtn);
                    }
                }

                //Добавляем спроектированное оборудование
                var firstSpan = line.Spans.OrderBy(o => o.SortNumber).First();
                // Terminals at position 0 take geometry and conditions from the first span by
                // SortNumber, and all other positions from the last. This matters only when their
                // current has to be computed.
                var lastSpan = line.Spans.OrderByDescending(o => o.SortNumber).First();
                var firstCondition = Condition.WorstConditions(firstSpan.TemperatureNorming,firstSpan.TemperatureNormingValue);
                var lastCondition = Condition.WorstConditions(lastSpan.TemperatureNorming,lastSpan.TemperatureNormingValue);

                
                foreach (var t in line.Terminals)
                {
                    foreach (ETypeTerminalCurrent type in types)
                    {
                        foreach (ETemperatureTerminal temp in temps)
                        {
                            var idtnRow = new ResIdtnRow
                            {
                                Position = t.Position,
                                Name = t.Name,
                                Type = t.TypeTerminal,
                                Group = t.Group,
                                Count = t.Count,
                                Temperature = temp,
                                TypeCurrent = type,
                                SpanName = "",
                                BadSpan = false
                            };
                            // For terminal types other than Bus, Tire and WireSpan, a split-phase
                            // connection at the matching end counts the terminal once instead of
                            // t.Count times; Count 3 at position 0 with a split-phase From side
                            // uses 1.
                            var reduceCount = t.Count;
                            if (t.TypeTerminal != ETypeTerminal.Bus && t.TypeTerminal != ETypeTerminal.Tire &&
                                t.TypeTerminal != ETypeTerminal.WireSpan)
                            {
                                if (t.Position == 0 && line.FromConnectionType == ETypeConnection.SplitPhase)
                                {
                                    reduceCount = 1;
                                }

                                if (t.Position == 1 && line.ToConnectionType == ETypeConnection.SplitPhase)
                                {
                                    reduceCount = 1;
                                }
                            }

                            // The permissible current comes from the first available source: a
                            // long-term load entry with no time limit at this temperature, then
                            // the fixed t.Current, then a current computed at the terminal's
                            // permissible heating temperature. Each is multiplied by reduceCount.
                            if (idtnRow.TypeCurrent == ETypeTerminalCurrent.Permissible)
                            {
                                var indicatorValue = t.CurrentLoadLong.FirstOrDefault(x => 
                                    x.Time == ETimeTerminal.NoTimelimit && x.Temperature == temp);
                                if (indicatorValue == null)
                                {
                                    if (t.Current != null)
                                        idtnRow.Current = reduceCount * t.Current.Value;
                                    else
                                        idtnRow.Current = reduceCount * _api.Currents.CalculateCurrentBase(
                                                              (t.Position == 0 ? firstSpan : lastSpan),
                                                              t.PermissibleHeatingTemperature,
                                                              float.Parse(temp.GetDescription()),
                                                              t.Wire,
                                                              (t.Position == 0 ? firstCondition : lastCondition));
                                }
                                else
                                {
                                    idtnRow.Current = reduceCount * indicatorValue.TheCurrent;
                                }

                            }

                            // The emergency current follows the same order, using the 20-minute
                            // maximum-load entry and the emergency heating temperature.
                            if (idtnRow.TypeCurrent == ETypeTerminalCurrent.Emergency)
                            {
                                var indicatorValue = t.CurrentLoadMaximum.FirstOrDefault(x => 
                                    (x.Time == ETimeTerminal.Time20min) && x.Temperature == temp);
                                if (indicatorValue == null)
                                {
                                    if (t.Current != null)
                                        idtnRow.Current = reduceCount * t.Current.Value;
                                    else
                                        idtnRow.Current = reduceCount * _api.Currents.CalculateCurrentBase(
                                                              (t.Position == 0 ? firstSpan : lastSpan),
                                                              t.EmergencyHeatingTemperature,
                                                              float.Parse(temp.GetDescription()),
                                                              t.Wire,
                                                              t.Position == 0 ? firstCondition : lastCondition);
                                }
                                else
                                {
                                    idtnRow.Current = reduceCount * indicatorValue.TheCurrent;
                                }
                            }

                            idtnRow.Current = Math.Round(idtnRow.Current, 4);
                            result.Terminals.Add(idtnRow);
                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Error;
                    logStr.Message = ex.GetDescription();
                }

                throw ex;
            }
            finally
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    _logger.UpdateResultCalculation(guid, logStr);
                }
            }
        }

        /// <summary>
        /// Расчёт перегрузок
        /// </summary>
        public OverloadLineCalcRes CalculateOverloadLine(ILine line, float wireTemperature)
        {
            // Overload currents of a line over a grid of air temperatures and overload durations,
            // with the lowest current over the spans in each cell and the span that limits each
            // duration.
            var guid = Guid.NewGuid();
            var logStr = new ApiLog
            {
                Method = nameof(CalculateOverloadLine),
                CalculationTime = DateTime.Now.ToUniversalTime(),
                Result = EResultCalculation.Before
            };
            try
            {
                try
                {
                    if (_logger.Level != ELogLevel.SwitchOff)
                    {
                        var spanStr = JsonConvert.SerializeObject(line, Formatting.Indented,
                            new JsonSerializerSettings()
                            {
                                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                            });
                        logStr.Parametrs = "spans:" + spanStr;
                        guid = _logger.AddCalculation(logStr).Result;
                        _api = new CalculatePart.MethodsAPI(guid, _logger);
                    }
                    else _api = new CalculatePart.MethodsAPI(Guid.Empty, _logger);
                }
                catch
                {
                }


                if (line.Spans.Count() == 0)
                {
                    throw new InvalidModelCalculationException("У линии нет ни одного пролёта");
                }
                // One worst-case condition object serves every step below, and its AirTemperature
                // is overwritten for each temperature of the grid.
                var cond = Condition.WorstConditions();
                var spansForwardCalc = new Dictionary<string, ISpan>();
                foreach (var span in line.Spans)
                {
                    string wireName = span.Wire.NameWire;
                    // добавка Rc для отдельной нитки или пучка не учитывается, устанавливается значение 0
                    float phiC = _api.WeatherCriterions.Rc(
                        span.Altitude1 > span.Altitude2 ? span.Altitude1 : span.Altitude2,
                        span.Wire.DiameterWire, span.GeographicLatitude, 
                        span.OrientationSpan, cond.TypeAirPolution,
                        cond.DateCreate.Month, null);
                    // Spans are grouped by wire name plus the Rc value formatted with one decimal,
                    // and only the first span of each group is calculated. Two spans of the same
                    // wire whose values both format as 3.5 count once.
                    var phiCText = phiC.ToString("0.0");
                    var fullWireName = wireName + phiCText;
                    if (!spansForwardCalc.ContainsKey(fullWireName))
                    {
                        spansForwardCalc.Add(fullWireName, span);
                    }
                }

                var forwardCalcSpans = spansForwardCalc.Values;
                var result = new OverloadLineCalcRes();
                result.LineName = line.Name;
                // Air temperatures in degrees. The overload times below are in seconds, from 20 s
                // up to one day (86400 s).
                float[] airTemperatures = { -20, -15, -10,-5, 0, 5, 10, 15, 20, 25, 30, 35, 40, 45} ;
                float[] overloadTimes = { 20, 1 * 60, 5 * 60, 10 * 60, 20 * 60, 30 * 60, 60 * 60, 2 * 60 * 60, 4 * 60 * 60, 6 * 60 * 60, 8 * 60 * 60, 1 * 24 * 60 * 60 };
                foreach (var temp in airTemperatures)
                {
                    result.AirTemperatures.Add(temp);
                }

                foreach (var time in overloadTimes)
                {
                    var item = new OverloadLineCalcItem();
                    // The times are already whole seconds; the rounding only converts float to
                    // int.
                    item.OverloadTime = (int) Math.Round(time);
                    float? minCurForAllSpans = null;
                    string spanId = "";
                    // For each air temperature, the lowest current among the representative spans
                    // goes into Currents, in the same order as result.AirTemperatures. Across
                    // temperatures, the span with the lowest of these becomes CriticalSpan.
                    foreach (var temp in airTemperatures)
                    {
                        cond.AirTemperature = temp;
                        float? minCurForAllTimes = null;
                        string spanId1 = "";
                        foreach (var span in forwardCalcSpans)
                        {
                            // wireTemperature from the caller is the temperature argument of every
                            // overload calculation; cond supplies this step's air temperature.
                            float cur = _api.Overloads.СalculateCurrent(span, wireTemperature, time, cond, 70);
                            if (minCurForAllTimes == null || minCurForAllTimes.Value > cur)
                            {
                                minCurForAllTimes = cur;
                                spanId1 = span.NumberSupport1 + "-" + span.NumberSupport2;
                            }
                        }

                        item.Currents.Add(minCurForAllTimes ?? 0);
                        // Strict comparisons keep the earlier span and the earlier temperature on
                        // ties.
                        if (minCurForAllSpans == null || minCurForAllSpans.Value > minCurForAllTimes)
                        {
                            minCurForAllSpans = minCurForAllTimes;
                            spanId = spanId1;
                        }
                    }

                    item.CriticalSpan = spanId;



                    result.OverloadTimeCalcs.Add(item);
                }

                return result;
            }
            catch (Exception ex)
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Error;
                    logStr.Message = ex.GetDescription();
                }

                throw ex;
            }
            finally
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    _logger.UpdateResultCalculation(guid, logStr);
                }
            }
        }

        /// <summary>
        /// Расчёт длительно и аварийно допустимых токов проводов
        /// </summary>
        /// <param name="wires">Провода</param>
        public WireDtnCalcView CalculateWireDtn(List<IWire> wires)
        {
            // Per wire, a table of long-term and emergency currents over a range of air
            // temperatures. Errors inside the table loops are returned in the view rather than
            // thrown.
            var guid = Guid.NewGuid();
            var logStr = new ApiLog
            {
                Method = nameof(CalculateWireDtn),
                CalculationTime = DateTime.Now.ToUniversalTime(),
                Result = EResultCalculation.Before
            };
            try
            {
                try
                {
                    if (_logger.Level != ELogLevel.SwitchOff)
                    {
                        // No input is serialised here, so the record holds only the method name
                        // and times.
                        guid = _logger.AddCalculation(logStr).Result;
                        _api = new CalculatePart.MethodsAPI(guid, _logger);
                    }
                    else _api = new CalculatePart.MethodsAPI(Guid.Empty, _logger);
                }
                catch
                {
                }

                // Parallel arrays: temperatures and captions must have equal lengths, and so must
                // times (in seconds) and their captions, or the method throws before computing
                // anything.
                float[] airTemperatures = { -20, -15, -10, -5, 0, 5, 10, 15, 20, 25, 30, 35, 40, 45 };
                string[] captions = { "-20 и ниже", "-15", "-10", "-5", "0", "5", "10", "15", "20", "25", "30", "35", "40", "45" };
                int[] overloadTimes = { 10, 60, 1200 };
                string[] overloadCaptions = { "10 сек", "1 мин", "20 мин" };
                if (airTemperatures.Length != captions.Length || overloadTimes.Length != overloadCaptions.Length)
                {
                    throw new Exception("Неверные настройки отчета");
                }

                var result = new WireDtnCalcView
                {
                    Captions = captions.ToList(),
                    WireCalcs = new List<WireDtnCalc>()
                };
                // One condition object serves all wires, and its AirTemperature changes in place
                // at each step, so after the loops it holds 45.
                var condition = Condition.WorstConditions(EDistanceTemperatureNorming.Tmax, 45f);
                // Any exception in the per-wire loops lands here: the partial list is cleared and
                // the exception text is returned in Errors. Callers must therefore check Errors
                // rather than expect an exception.
                try
                {
                    foreach (var wire in wires)
                    {
                        var wireCalc = new WireDtnCalc
                        {
                            WireId = wire.ID,
                            WireName = wire.NameWire,
                            DtnCalcs = new List<WireDtnSpecifiedCalc>()
                        };
                        // A synthetic 100 m level span on 10 m supports, with no barriers or
                        // relief, carries each wire into the overload calculation, which takes a
                        // span rather than a wire.
                        var span = new SpanCalcContract
                        {
                            ID = Guid.Empty,
                            SortNumber = 0,
                            NumberSupport1 = "A",
                            NumberSupport2 = "B",
                            Phase = "A",
                            CountWire = 1,
                            LengthSpan = 100,
                            Altitude1 = 0,
                            Altitude2 = 0,
                            HeightSupport1 = 10,
                            HeightSupport2 = 10,
                            OrientationSpan = 90,
                            GeographicLatitude = 23.5f,
                            IndexAreaIce = EIceRegion.I,
                            IndexAreaDownWind = EWindRegion.I,
                            AllowableDistanceGround = 0,
                            CurrentNorming = EDistanceCurrentNorming.Imax,
                            TemperatureNorming = EDistanceTemperatureNorming.Tmax,
                            TemperatureNormingValue = null,
                            SpanLengthNormingValue = null,
                            Wire = wire,
                            Condition = condition,
                            Barriers = new List<IBarrier>(),
                            Reliefs = new List<IRelief>()
                        };

                        var permissibleCalc = new WireDtnSpecifiedCalc
                        {
                            CalcTypeName = "Длительно допустимый ток, А",
                            Values = new List<float>()
                        };
                        foreach (var tAir in airTemperatures)
                        {
                            condition.AirTemperature = tAir;
                            // The long-term current uses the wire's permissible heating
                            // temperature at each air temperature, giving one value per caption.
                            var current = _api.Wires.CalculateWireCurrent(wire, wire.PermissibleHeatingTemperature, condition);
                            permissibleCalc.Values.Add(current);
                        }
                        wireCalc.DtnCalcs.Add(permissibleCalc);

                        // One emergency row per overload time, each with a value per air
                        // temperature, so every wire gets 1 + 3 rows of 14 values.
                        for (var i = 0; i < overloadTimes.Length; i++)
                        {
                            var time = overloadTimes[i];
                            var timeCaption = overloadCaptions[i];
                            var emergencyCalc = new WireDtnSpecifiedCalc
                            {
                                CalcTypeName = "Аварийно допустимый ток до " + timeCaption + ", А",
                                Values = new List<float>()
                            };
                            foreach (var tAir in airTemperatures)
                            {
                                condition.AirTemperature = tAir;
                                var current = _api.Overloads.СalculateCurrent(span, wire.EmergencyHeatingTemperature, time, condition, null);
                                emergencyCalc.Values.Add(current);
                            }
                            wireCalc.DtnCalcs.Add(emergencyCalc);
                        }

                        result.WireCalcs.Add(wireCalc);
                    }
                }
                catch (Exception ex)
                {
                    result.WireCalcs.Clear();
                    result.Errors = new List<string> { ex.ToString() };
                }

                return result;
            }
            catch (Exception ex)
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Error;
                    logStr.Message = ex.GetDescription();
                }

                throw ex;
            }
            finally
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    _logger.UpdateResultCalculation(guid, logStr);
                }
            }
        }

        /// <summary>
        /// Расчёт длительно и аварийно допустимых токов линии
        /// </summary>
        /// <param name="line">Линия</param>
        public LineDtnCalcView CalculateLineDtn(ILine line)
        {
            // Line-wide long-term and emergency currents per air temperature, keeping in each cell
            // the lowest positive current over all spans.
            var guid = Guid.NewGuid();
            var logStr = new ApiLog
            {
                Method = nameof(CalculateWireDtn),
                CalculationTime = DateTime.Now.ToUniversalTime(),
                Result = EResultCalculation.Before
            };
            try
            {
                try
                {
                    if (_logger.Level != ELogLevel.SwitchOff)
                    {
                        guid = _logger.AddCalculation(logStr).Result;
                        _api = new CalculatePart.MethodsAPI(guid, _logger);
                    }
                    else _api = new CalculatePart.MethodsAPI(Guid.Empty, _logger);
                }
                catch
                {
                }

                // This report uses a narrower range, -5 to 40 degrees, with the same three
                // overload times.
                float[] airTemperatures = { -5, 0, 5, 10, 15, 20, 25, 30, 35, 40 };
                string[] captions = { "-5", "0", "5", "10", "15", "20", "25", "30", "35", "40" };
                int[] overloadTimes = { 10, 60, 1200 };
                string[] overloadCaptions = { "10 сек", "1 мин", "20 мин" };
                if (airTemperatures.Length != captions.Length || overloadTimes.Length != overloadCaptions.Length)
                {
                    throw new Exception("Неверные настройки отчета");
                }

                var result = new LineDtnCalcView
                {
                    Captions = captions.ToList(),
                    Calcs = new List<LineDtnSpecifiedCalc>()
                };
                try
                {
                    var condition = Condition.WorstConditions(EDistanceTemperatureNorming.Tmax, 45f);
                    // Values start at 0, which also means no value yet. Each cell keeps the lowest
                    // positive current over all spans and stays 0 if none is positive; spans
                    // giving 410, 0 and 385 leave 385.
                    var permissibleCalc = new LineDtnSpecifiedCalc
                    {
                        CalcName = "Длительно допустимый ток, А",
                        Values = Enumerable.Repeat(0f, airTemperatures.Length).ToList()
                    };
                    foreach (var span in line.Spans)
                    {
                        for (var i = 0; i < airTemperatures.Length; i++)
                        {
                            condition.AirTemperature = airTemperatures[i];
                            // The current is per wire here; unlike CalculateLineEx, it is not
                            // multiplied by CountWire.
                            var current = _api.Currents.CalculateCurrentBase(span, span.Wire.PermissibleHeatingTemperature, null, null, condition, null);
                            if (current > 0)
                            {
                                if (current < permissibleCalc.Values[i] || permissibleCalc.Values[i] == 0)
                                {
                                    permissibleCalc.Values[i] = current;
                                }
                            }
                        }
                    }
                    result.Calcs.Add(permissibleCalc);

                    for (var j = 0; j < overloadTimes.Length; j++)
                    {
                        var time = overloadTimes[j];
                        var timeCaption = overloadCaptions[j];
                        var emergencyCalc = new LineDtnSpecifiedCalc
                        {
                            CalcName = "Аварийно допустимый ток до " + timeCaption + ", А",
                            Values = Enumerable.Repeat(0f, airTemperatures.Length).ToList()
                        };
                        // Emergency rows follow the same lowest-positive rule for each overload
                        // time.
                        foreach (var span in line.Spans)
                        {
                            for (var i = 0; i < airTemperatures.Length; i++)
                            {
                                condition.AirTemperature = airTemperatures[i];
                                var current = _api.Overloads.СalculateCurrent(span, span.Wire.EmergencyHeatingTemperature, time, condition, null);
                                if (current > 0)
                                {
                                    if (current < emergencyCalc.Values[i] || emergencyCalc.Values[i] == 0)
                                    {
                                        emergencyCalc.Values[i] = current;
                                    }
                                }
                            }
                        }
                        result.Calcs.Add(emergencyCalc);
                    }
                }
                catch (Exception ex)
                {
                    result.Calcs.Clear();
                    result.Errors = new List<string> { ex.ToString() };
                }

                return result;
            }
            catch (Exception ex)
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Error;
                    logStr.Message = ex.GetDescription();
                }

                throw ex;
            }
            finally
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    _logger.UpdateResultCalculation(guid, logStr);
                }
            }
        }

        /// <summary>
        /// Расчёт линии экстра
        /// </summary>
        public LineCalcViewEx CalculateLineEx(ILine line)
        {
            // Per-span view of a line with condition labels, limit temperatures and currents at 14
            // air temperatures. It also keeps a per-column line minimum of the long-term, ground
            // and barrier currents.
            var guid = Guid.NewGuid();
            var logStr = new ApiLog
            {
                Method = nameof(CalculateLineEx),
                CalculationTime = DateTime.Now.ToUniversalTime(),
                Result = EResultCalculation.Before
            };
            try
            {
                try
                {
                    if (_logger.Level != ELogLevel.SwitchOff)
                    {
                        var spanStr = JsonConvert.SerializeObject(line, Formatting.Indented,
                            new JsonSerializerSettings()
                            {
                                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                            });
                        logStr.Parametrs = "spans:" + spanStr;
                        guid = _logger.AddCalculation(logStr).Result;
                        _api = new CalculatePart.MethodsAPI(guid, _logger);
                    }
                    else _api = new CalculatePart.MethodsAPI(Guid.Empty, _logger);
                }
                catch
                {
                }


                if (line.Spans.Count() == 0)
                {
                    throw new InvalidModelCalculationException("У линии нет ни одного пролета");
                }

                var result = new LineCalcViewEx();
                float[] tAirs = { -20, -15, -10,-5, 0, 5, 10, 15, 20, 25, 30, 35, 40, 45} ;
                foreach (var span in line.Spans.OrderBy(o => o.SortNumber))
                {
                    var wire = span.Wire;
                    var spanRes = new SpanCalcViewEx();
                    // Text labels describe the norming conditions. A null norming value shows the
                    // default 40, or 15 for Tspec.
                    if (span.CurrentNorming == EDistanceCurrentNorming.Imax)
                    {
                        spanRes.CondMinGround.I = "I-учитываем";
                    }
                    else if (span.CurrentNorming == EDistanceCurrentNorming.I0)
                    {
                        spanRes.CondMinGround.I = "I=0";
                    }

                    if (span.TemperatureNorming == EDistanceTemperatureNorming.Tmax)
                    {
                        spanRes.CondMinGround.Tair = $"t=max ({span.TemperatureNormingValue ?? 40}°С)";
                    }
                    else if (span.TemperatureNorming == EDistanceTemperatureNorming.Tavg)
                    {
                        spanRes.CondMinGround.Tair = $"t=max ({span.TemperatureNormingValue ?? 40}°С)";
                    }
                    else if (span.TemperatureNorming == EDistanceTemperatureNorming.T99max)
                    {
                        spanRes.CondMinGround.Tair = $"t=99% max ({span.TemperatureNormingValue ?? 40}°С)";
                    }
                    else if (span.TemperatureNorming == EDistanceTemperatureNorming.Tspec)
                    {
                        spanRes.CondMinGround.Tair = $"t={span.TemperatureNormingValue ?? 15}°С";
                    }

                    if (span.SpanLengthNormingValue != null)
                    {
                        spanRes.CondMinGround.Lspan = $"{span.SpanLengthNormingValue.Value.ToString("F1")}";
                    }

                    
                    spanRes.Supports = span.NumberSupport1 + "-" + span.NumberSupport2;
                    spanRes.Phase = span.Phase;
                    spanRes.Wire = (span.CountWire > 1 ? span.CountWire + "x" : "") + wire.NameWire;
                    // The worst-case condition goes to CalculateSpan and is then reused below,
                    // with its air and wire temperatures overwritten for each column.
                    var condition = Condition.WorstConditions(span.TemperatureNorming,span.TemperatureNormingValue);
                    var spanR = CalculateSpan(span, condition);
                 
                    spanRes.Tcont = spanR.PTmdd;
                    spanRes.Temrg = spanR.Tmd;
                    spanRes.Hmingrnd = spanR.AllowableDistanceGround;
                    
                    spanRes.Tgrnd = spanR.TemperWireToGround;
                    // The ground markers are applied again from the status, so Tgrnd holds +1e6
                    // for status 1 and -1e6 for status 2.
                    if (spanR.StatusGround == 1)
                    {
                        spanRes.Tgrnd = 1e6;
                    }

                    if (spanR.StatusGround == 2)
                    {
                        spanRes.Tgrnd = -1e6;
                    }

                    // The barrier temperature and its markers follow the same status mapping, and
                    // HasBarriers gates the Ibar columns below.
                    if (spanR.Barriers.Count() > 0)
                    {
                        spanRes.HasBarriers = true;
                        spanRes.Tbar = spanR.TemperWireToBarrier;
                        if (spanR.StatusBarrier == 1)
                        {
                            spanRes.Tbar = 1e6;
                        }

                        if (spanR.StatusBarrier == 2)
                        {
                            spanRes.Tbar = -1e6;
                        }
                        

                        // Min over nullable allowable distances skips nulls and is null when no
                        // barrier has one. The first barrier with the minimum supplies the barrier
                        // condition labels.
                        var minbar = spanR.Barriers.Select(s => s.AllowableDistanceBarrier).Min();
                        if (minbar != null)
                        {
                            spanRes.Hminbar = minbar.Value;
                            var minbarObj = spanR.Barriers.Where(x => x.AllowableDistanceBarrier == minbar.Value).FirstOrDefault();
                            if (minbarObj != null)
                            {
                                if (minbarObj.CurrentNorming == EDistanceCurrentNorming.Imax)
                                {
                                    spanRes.CondMinBarrier.I = "I-учитываем";
                                }
                                else if (minbarObj.CurrentNorming == EDistanceCurrentNorming.I0)
                                {
                                    spanRes.CondMinBarrier.I = "I=0";
                                }

                                if (minbarObj.TemperatureNorming == EDistanceTemperatureNorming.Tmax)
                                {
                                    spanRes.CondMinBarrier.Tair = $"t=max ({span.TemperatureNormingValue ?? 40}°С)";
                                }
                                else if (minbarObj.TemperatureNorming == EDistanceTemperatureNorming.Tavg)
                                {
                                    spanRes.CondMinBarrier.Tair = $"t=max ({span.TemperatureNormingValue ?? 40}°С)";
                                }
                                else if (minbarObj.TemperatureNorming == EDistanceTemperatureNorming.T99max)
                                {
                                    spanRes.CondMinBarrier.Tair = $"t=99% max ({span.TemperatureNormingValue ?? 40}°С)";
                                }
                                else if (minbarObj.TemperatureNorming == EDistanceTemperatureNorming.Tspec)
                                {
                                    spanRes.CondMinBarrier.Tair = $"t={span.TemperatureNormingValue ?? 15}°С";
                                }

                                if (minbarObj.SpanLengthNormingValue != null)
                                {
                                    spanRes.CondMinBarrier.Lspan = $"{minbarObj.SpanLengthNormingValue.Value.ToString("F1")}";
                                }   
                            }
                            
                        }
                    }

                    for (var i = 0; i < tAirs.Length; i++)
                    {
                        var tAir = tAirs[i];
                        // WireTemperature is also set to the air temperature, so every column
                        // starts from the same condition state.
                        condition.AirTemperature = tAir;
                        condition.WireTemperature = tAir;
                        // Each current is the per-wire value times CountWire, converted to double
                        // for the view arrays.
                        var iCont = (double) (span.CountWire *
                             _api.Currents.CalculateCurrentBase(span, spanR.PTmdd, tAir,
                                 wire,
                                 condition));
                        var iEmrg = (double) (span.CountWire *
                             _api.Currents.CalculateCurrentBase(span, spanR.Tmd, tAir,wire,
                                 condition));
                        spanRes.Icont[i] = iCont;
                        spanRes.Iemrg[i] = iEmrg;
                        // Markers in Tgrnd pass straight into Igrnd without a calculation. A real
                        // temperature gives the current at which the ground clearance is reached
                        // at this air temperature.
                        if (spanRes.Tgrnd == -1e6)
                        {
                            spanRes.Igrnd[i] = -1e6;
                        }
                        else if (spanRes.Tgrnd == 1e6)
                        {
                            spanRes.Igrnd[i] = 1e6;
                        }
                        else
                        {
                            var igr = (double) 0;
                            igr =  (double) (span.CountWire *
                                       _api.Currents.CalculateCurrentBase(span, (float) spanRes.Tgrnd, tAir,wire,
                                           condition));
                            spanRes.Igrnd[i] = igr;
                        }

                        if (spanRes.HasBarriers)
                        {
                            if (spanRes.Tbar == -1e6)
                            {
                                spanRes.Ibar[i] = -1e6;
                            }
                            else if (spanRes.Tbar == 1e6)
                            {
                                spanRes.Ibar[i] = 1e6;
                            }
                            else
                            {
                                var ibr = (double) (span.CountWire * _api.Currents
                                              .CalculateCurrentBase(span, (float) spanRes.Tbar, tAir,wire,
                                                  condition));
                                spanRes.Ibar[i] = ibr;
                            }
                        }

                        // Line minimum per column: the long-term current counts only when the
                        // emergency current is positive, and ground and barrier currents count
                        // when above -1e6. The +1e6 marker can only lower a minimum that is still
                        // above it.
                        if (iEmrg > 0 && result.Iminimals[i] > iCont)
                        {
                            result.Iminimals[i] = iCont;
                        }

                        if (spanRes.Igrnd[i] != null && spanRes.Igrnd[i] > -1e6 && result.Iminimals[i] > spanRes.Igrnd[i])
                        {
                            result.Iminimals[i] = spanRes.Igrnd[i].Value;
                        }

                        if (spanRes.Ibar[i] != null && spanRes.Ibar[i] > -1e6 && result.Iminimals[i] > spanRes.Ibar[i])
                        {
                            result.Iminimals[i] = spanRes.Ibar[i].Value;
                        }
                    }


                    result.Spans.Add(spanRes);
                }
                return result;
            }
            catch (Exception ex)
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Error;
                    logStr.Message = ex.GetDescription();
                }

                throw ex;
            }
            finally
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    _logger.UpdateResultCalculation(guid, logStr);
                }
            }
        }

        /// <summary>
        /// Пересчитать высоту от земли до препятствия в пролете относительно текущего напряжения в проводнике
        /// </summary>
        /// <param name="span">спроектированный пролёт</param>
        public void AdjustBarriersAltitude(ISpan span)
        {
            // Recomputes each barrier's ground altitude from the current wire state. A span
            // without barriers returns before any logging.
            if (span.Barriers.Count() < 1)
                return;
            
            var guid = Guid.NewGuid();
            var logStr = new ApiLog
            {
                Method = nameof(AdjustBarriersAltitude),
                CalculationTime = DateTime.Now.ToUniversalTime(),
                Result = EResultCalculation.Before
            };

            try
            {
                try
                {
                    if (_logger.Level != ELogLevel.SwitchOff)
                    {
                        var spanStr = JsonConvert.SerializeObject(span, Formatting.Indented,
                            new JsonSerializerSettings()
                            {
                                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                            });
                        logStr.Parametrs = "spans:" + spanStr;
                        guid = _logger.AddCalculation(logStr).Result;
                        _api = new CalculatePart.MethodsAPI(guid, _logger);
                    }
                    else _api = new CalculatePart.MethodsAPI(Guid.Empty, _logger);
                }
                catch
                {
                }


                var wire = span.Wire;
                // condition is the span's own object, so the values set below are written back
                // into the span. A WireTemperature of exactly 0 counts as unset and is recomputed
                // through SetupTemperatureWire, rounded to two decimals, and that call replaces
                // _api.
                var condition = span.Condition;
                
                // рассчитываем нагрев
                if (condition.WireTemperature == 0)
                    condition.WireTemperature = (float)Math.Round(SetupTemperatureWire(condition.AirTemperature, span), 2);
              
                // Устанавливаем sigm0
                condition.Sigm0 = 0;
                // Sigm0 is zeroed on the line above, so this branch always runs and the tension
                // always comes from GetTensionWire, another logged call that replaces _api.
                if (condition.Sigm0 == 0)
                {
                    var sigm0 = GetTensionWire(span.Condition.WireTemperature, span);
                    condition.Sigm0 = sigm0 ?? 0;   
                }
                
                var deltaH =
                    _api.Wires.DeltaHWire(span.Altitude1, span.HeightSupport1, span.Altitude2, span.HeightSupport2);
                var s = wire.SquareAluminiumRated + wire.SquareSteelRated;
                var specificMass = wire.SpecificMassAluminium + wire.SpecificMassSteel;


                var gamma = 0f;
                if (span.Condition.WindSpeed > 0)
                {
                    var gamma1 = _api.Gamma.Ga1n(specificMass, s);
                    var gamma4 =
                        _api.Gamma.Ga4n(
                            vWind: span.Condition.WindSpeed, dWind: span.Condition.WindDirection,
                            diameterWire: span.Wire.DiameterWire, squareWire: s, lengthSpan: span.LengthSpan);
                    gamma = _api.Gamma.Ga6n(gamma1, gamma4);
                }
                else
                    gamma = _api.Gamma.Ga1n(specificMass, s);

                
                var x1 = 0.0f;
                var x2 = 0.0f;
                var length = span.LengthSpan;
                // Here gamma0 is the same load as gamma, including wind when there is wind,
                // whereas the other methods use weight only for gamma0.
                var gamma0 = gamma;
                var sigmR = gamma;

 
                // Each barrier's Altitude on the input span is rewritten in place.
                foreach (var b in span.Barriers)
                {
                    var wireTemp = span.Condition.WireTemperature;
                    var sigmR1 = _api.Sigms.SigmaRByCondition(span, wireTemp, gamma0, sigmR, length, deltaH, condition, wire);
                    
                    // x1 and x2 are reset before each ref call, so every barrier starts from the
                    // same values.
                    x1 = 0;
                    x2 = 0;
                    _api.LengthSpans.LengthEqSpan(gamma0, sigmR1, length, deltaH, ref x2, ref x1);
                
                    var sagBig = _api.Sags.Sag(sigmR1, gamma0, x1);
                    var sagSmall = _api.Sags.Sag(sigmR1, gamma0, x2);

                    // The barrier distance is shifted by half of x2 when support 1's top (altitude
                    // plus height) is at least as high as support 2's, and by half of x1
                    // otherwise. Distance 40 with x2 = 120 and support 1 higher gives -20.
                    var distanceBarrier = b.Distance + (span.Altitude1 + span.HeightSupport1 >= span.Altitude2 + span.HeightSupport2 ? -x2 / 2 : -x1 / 2) ;
                    var y = _api.Axes.YToAltitude(distanceBarrier, sagBig, sagSmall,
                        gamma0, sigmR1, span.HeightSupport1, span.HeightSupport2, span.Altitude1, span.Altitude2);
                    // The altitude is the wire height at the barrier minus the required
                    // wire-to-barrier gap and minus the barrier's own height.
                    var h = y - b.WireToBarrierHeight - b.Height;
                    b.Altitude = h;
                }

                return;
            }
            catch (Exception ex)
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    logStr.Result = EResultCalculation.Error;
                    logStr.Message = ex.GetDescription();
                }

                throw ex;
            }

            finally
            {
                if (_logger.Level != ELogLevel.SwitchOff)
                {
                    _logger.UpdateResultCalculation(guid, logStr);
                }
            }
        }

        /// <summary>
        /// Расчёт перегрузки пролёта
        /// </summary>
        /// <param name="span"></param>
        /// <param name="time"></param>
        public SpanOverloadCalcResult CalculateSpanOverloadCurrent(ISpan span, float time, float temperature, Condition condition = null)
        {
            // No logging here. An existing helper is reused, so it may still carry the record id
            // of the last logged call, and a null condition is passed through unchanged.
            if (_api is null) _api = new CalculatePart.MethodsAPI(Guid.Empty, _logger);
            return new SpanOverloadCalcResult
            {
                OverloadCurrent = _api.Overloads.СalculateCurrent(span, temperature, time, condition, 70)
            };
        }
        

        public void TestFuncWire(IWire wire, out float ddtn, out float adtn)
        {
            if (_api is null) _api = new CalculatePart.MethodsAPI(Guid.Empty, _logger);
            ddtn = 0;
            adtn = 0;
            // The passed wire is changed in place. External wiring is cleared, and for each table
            // row the name, diameter and aluminium areas are overwritten, so afterwards the wire
            // holds the last row's values.
            wire.ExternalWiringCount = null;
            wire.ExternalWiringDiameter = null;

            // Results go to dtn.csv in the temp folder, replaced on each run, as one
            // semicolon-separated line per row with no header.
            string fileName = Path.Combine(Path.GetTempPath(), "dtn.csv");
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            
            var f = File.CreateText(fileName);
            float xa = 8.26f;float xa2 = 8.77f; float xw = 4.6f;
            // names, ss and dd are parallel tables indexed together. The loop runs over
            // names.Length, so ss and dd need at least as many entries.
            var names = new string[]
            {
                "70/11", "95/16", "120/19", "150/24", "150/34", "185/24", "185/29", "185/43", "240/32", "240/39", "300/39", "300/67", "400/51", "500/64"
            };
            var ss = new float[]
            {
                68.0f, 95.4f, 118.0f, 149.0f, 147.0f, 187.0f, 181.0f, 185.0f, 244.0f, 236.0f, 301.0f, 288.5f, 394.0f,
                490.0f
            };
            var dd = new float[]
            {
                1.14f, 1.35f, 1.52f, 1.71f, 1.75f, 1.89f, 1.88f, 1.96f, 2.16f, 2.16f, 2.4f, 2.45f, 2.75f, 3.06f
            };
            
            for (var i = 0; i < names.Length; i++)
            {
                
                wire.NameWire = "$" + names[i];
                wire.DiameterWire = dd[i];
                wire.SquareAluminium = wire.SquareAluminiumRated = ss[i];
                ddtn = 0;
                adtn = 0;
                float kA = 1;
                // kA and ks are chosen by substring match on the name, so a name containing sizes
                // from more than one branch takes the first branch that matches.
                if (wire.NameWire.Contains("70/11") || wire.NameWire.Contains("95/16"))
                {
                    kA = 1.15f;
                }else if (wire.NameWire.Contains("400/51") || wire.NameWire.Contains("500/64"))
                {
                    kA = 1.1f;
                }
                else
                {
                    kA = 1.04f;
                }
                
                float ks = 1;
                if (wire.NameWire.Contains("70/11") || wire.NameWire.Contains("95/16"))
                {
                    ks = 1.16829f ;
                }else if (wire.NameWire.Contains("300/39") || wire.NameWire.Contains("185/24") || wire.NameWire.Contains("240/32"))
                {
                    ks = 1.04238f;
                }else if (wire.NameWire.Contains("120/19") || wire.NameWire.Contains("150/24") || wire.NameWire.Contains("185/29") || wire.NameWire.Contains("240/39"))
                {
                    ks = 1.0392f;
                }
                else if (wire.NameWire.Contains("150/34") || wire.NameWire.Contains("185/43") || wire.NameWire.Contains("300/67"))
                {
                    ks = 1.034f;
                }
                else if (wire.NameWire.Contains("400/51") || wire.NameWire.Contains("500/64"))
                {
                    ks = 1.01894f;
                }
                else
                {
                    ks = 1f;
                }
                
                const float vw = 25;
                const float ew = 0.6f;
                const float fiw = 90f;
                const float h = 300f;
                const float lat = 23.5f;
                const float gi = 90f;
                
                _api.WeatherCriterions.Rc(h, wire.DiameterWire, lat, gi, ETypeAir.Sunny, 7, null);
                
                const float kL = 1;
                const float epI = 0.6f;
                const float xi = 1.1f;
                const float P = 1000;
                var alphaI = 90f;
                var Qrad = epI * kL * xi * wire.DiameterWire * P * (float)Math.Sin(alphaI) / 100;
                
                const float ksg = 1.05f;
                var DP = Const.Pi * wire.DiameterWireEquivalent / 100;
                
                var Td = 150f;
                var Tad = 180f;
                
                // Two results per row: ddtn at Td = 150 and adtn at Tad = 180. Each is the square
                // root of (Q - Qrad) divided by kA times ksg times the resistance term; if Q is
                // below Qrad, the square root gives NaN.
                var alphaT = _api.Alfas.AlfaT(Td, vw, ew, fiw, wire.DiameterWire, wire.DiameterWireEquivalent, null);
                var rd = xa * xw * ks / wire.SquareAluminium / 1000;
                var Q = alphaT * DP * (Td - vw);
                ddtn = (float)Math.Sqrt((Q - Qrad) / (kA * ksg * rd));
                
                var alphaTa = _api.Alfas.AlfaT(Tad, vw, ew, fiw, wire.DiameterWire, wire.DiameterWireEquivalent, null);
                var ra = xa2 * xw * ks / wire.SquareAluminium / 1000;
                Q = alphaTa * DP * (Tad - vw);
                adtn = (float)Math.Sqrt((Q - Qrad) / (kA * ksg * ra));
                
                // Interpolation formats the float values with the current culture.
                f.WriteLine($"{names[i]};{ddtn};{adtn}");
            }

            // The out parameters end holding the results of the last row.
            f.Close();
        }

        public void TestFuncSpan(ISpan span)
        {
        }
    }
}
