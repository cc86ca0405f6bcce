/*
 * Runs span and barrier calculations on the thread pool and computes a value from a heat-balance
 * formula. The barrier routine searches for the value t at which the wire's distance to a given
 * barrier reaches the allowed distance. It does this by calling
 * CalculateBaseMethod.TemperatureWire to turn t into a wire temperature, and
 * CalculateAPI.CalculateMechAll to turn that temperature into barrier distances. The span routine
 * only wraps CalculateAPI.CalculateSpan in a task.
 */
using System;
using System.Threading.Tasks;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Models;
using SYVIRO.Calculate.Enums;
using SYVIRO.Calculate.Exceptions;

namespace SYVIRO.Calculate
{
    //класс для расчетов
    internal static class InternalCalculateAPI
    { 
        /// <summary>
        /// Расчет для барьера
        /// </summary>
        internal static async Task<ICalcBarrier> CalculateBarrier(ISpan span, IBarrier barrier, float distanceToBarrier = 0)
        {
            // The whole search runs inside Task.Run, so this CPU-bound loop of repeated mechanical
            // calculations does not block the awaiting caller.
            return await Task.Run(() =>
            {
                float t = 0;
                float added = 100; //добавка
                float tdp = 0;
                var condition = span.Condition;
                var result = new ResBarrier();
                result.ID = barrier.ID;
                result.Hgbar = distanceToBarrier;
                float hb = 0;
                // The search runs only when both the ice wall and the ice specific weight are near
                // zero; otherwise Itp and Tdp become zero and Hgbar stays 0.
                if (condition.WallIce < 0.001 && condition.SpecificWeightIce < 0.001)
                {
                    //если нет гололеда
                    while (added > 0.1 && tdp < 250 && tdp > -50)
                    {
                        // Each outer pass climbs t with the current step and then shrinks the step
                        // tenfold (100, 10, 1, and so on) until the step is no longer above 0.1.
                        // For example, if the distance first drops to the allowed value between t
                        // = 300 and 400, the first pass stops at 400 and backs off to 300, then
                        // the 10-step pass climbs from 300.
                        tdp = CalculateBaseMethod.TemperatureWire(condition.AirTemperature, condition.WindSpeed, condition.WindDirection, t, span);
                        hb = CalculateAPI.CalculateMechAll(tdp, span).PointsOfWire.DistancesOfBarrier[barrier.ID];
                        // While the distance still exceeds the allowed value, t grows by the step.
                        // The 5000 cap ends the loop if the distance never falls that far, and a
                        // null allowed distance skips the climb entirely.
                        while (barrier.AllowableDistanceBarrier != null && hb > barrier.AllowableDistanceBarrier && t < 5000)
                        {
                            t += added;
                            tdp = CalculateBaseMethod.TemperatureWire(condition.AirTemperature, condition.WindSpeed, condition.WindDirection, t, span);
                            hb = CalculateAPI.CalculateMechAll(tdp, span).PointsOfWire.DistancesOfBarrier[barrier.ID];
                        }
                        // Backs off one step, so the next, finer pass starts from the last t at
                        // which the distance still exceeded the allowed value; at t = 0 there is
                        // nothing to back off.
                        if (t > Const.realError) t -= added;
                        added /= 10;
                        
                    }
                    // If t never left zero, the distance was already at or below the allowed
                    // value. The code then lowers the temperature from the air temperature one
                    // degree at a time until the distance reaches the allowed value, stops being
                    // positive, or leaves the range -50 to 250.
                    if (t < Const.realError)
                    {
                        t = 0;
                       tdp = condition.AirTemperature;
                        while (barrier.AllowableDistanceBarrier != null && hb < barrier.AllowableDistanceBarrier && hb > 0 && tdp < 250 && tdp > -50)
                        {
                            tdp -= 1;
                            hb = CalculateAPI.CalculateMechAll(tdp, span).PointsOfWire.DistancesOfBarrier[barrier.ID];
                        }
                    }
                }
                else tdp = t = 0;
                // Itp receives the backed-off t, while Tdp and Hgbar hold the values from the last
                // evaluation made in the loops.
                result.Itp = t;
                result.Tdp = tdp;
                result.Hgbar = hb;
                return result;
            });
        }


        /// <summary>
        /// Асинхронно выполняет расчет расчетного пролета
        /// </summary>
        internal static async Task<ICalcSpan> CalculateSpanAsync(ISpan span)
        {
            // Only moves the synchronous CalculateSpan onto the thread pool; any exception it
            // throws surfaces when the task is awaited.
            return await Task.Run<ICalcSpan>(() => CalculateAPI.CalculateSpan(span));
        }

       
        //Расчет IMMD


        internal static float GetIMDD(ISpan span, float tAir)
        {
            //высота над уровнем моря(большее)
            float h = span.Altitude1 > span.Altitude2 ? span.Altitude1 : span.Altitude2;
            // Computes sqrt(AlfaT × (PTmdd − tAir) − Rc), using the higher of the two span
            // altitudes and the month of the condition's creation date. If the bracketed
            // difference is negative, Math.Sqrt returns NaN.
            return (float)Math.Sqrt(CalculateBaseMethod.Alfas.AlfaT(span.Condition.WireTemperature, tAir, span.Condition.WindSpeed, span.Condition.WindDirection, span.Wire.DiameterWire) *
                (Const.PTmdd - tAir) -
                                    CalculateBaseMethod.Rc(h, span.Wire.DiameterWire, span.GeographicLatitude, span.OrientationSpan, span.Condition.TypeAirPolution,
                                    span.Condition.DateCreate.Month));
        }

      
    }
}
