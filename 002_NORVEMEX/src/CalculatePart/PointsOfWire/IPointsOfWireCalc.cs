/*
 * Declares the geometry of the hanging wire: single points, point series, a full WirePoints set,
 * and clearances to barriers measured over the relief. Most methods share one block of span
 * inputs: the two sags, the small and big span lengths, ga, sigm0, and the height and altitude of
 * both supports.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;


using Newtonsoft.Json;

using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Models;
using SYVIRO.Calculate.Models.Internal;
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Logger.Attributes;


namespace SYVIRO.Calculate.CalculatePart.PointsOfWire
{
    internal interface IPointsOfWireCalc : IApiCalc
    {
        /// <summary>
        /// The three sag values are optional and default to 0, so a caller that omits them passes
        /// zeros rather than computed sags.
        /// </summary>
        [LogLevel(ELogLevel.Main)]
        [LogEvent(EEventLogging.AfterException)]
        WirePoints GetAllPoints(
            IEnumerable<IRelief> reliefs,
            float sigm0,
            float ga,
            float lengthSpan,
            float lengthSmallSpan,
            float lengthBigSpan,
            float deltaHWire,
            float altitude1,
            float heightSupport1,
            float altitude2,
            float heightSupport2,
            float sagSmall = 0,
            float sagBig = 0,
            float maxSag = 0);

        /// <summary>
        /// This is the only asynchronous member here. It returns a Task over a sequence of PointF
        /// built from a step dl between the x0 and x parameters.
        /// </summary>
        [LogLevel(ELogLevel.Important)]
        [LogEvent(EEventLogging.AfterException)]
        Task<IEnumerable<PointF>> GetPointsOfWire(
            float sigm0,
            float dl,
            float ga,
            float y0,
            float x0,
            float x);

        /// <summary>
        /// The batch overload returns a Dictionary keyed by Guid, so each key appears at most once.
        /// It is tagged at the All level, while the single-barrier overload below is tagged
        /// Important.
        /// </summary>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        Dictionary<Guid, float> GetDistanceToBarriers(
            IEnumerable<IBarrier> barriers,
            IEnumerable<IRelief> reliefs,
            float sagSmall,
            float sagBig,
            float lengthSmallSpan,
            float lengthBigSpan,
            float ga,
            float sigm0,
            float heightSupport1,
            float heightSupport2,
            float altitudeH1,
            float altitudeH2);

        /// <summary>
        /// The single-barrier overload takes one IBarrier and returns one float. Its other
        /// parameters are in the same order as the batch version.
        /// </summary>
        [LogLevel(ELogLevel.Important)]
        [LogEvent(EEventLogging.AfterException)]
        float GetDistanceToBarriers
        (
            IBarrier barrier,
            IEnumerable<IRelief> reliefs,
            float sagSmall,
            float sagBig,
            float lengthSmallSpan,
            float lengthBigSpan,
            float ga,
            float sigm0,
            float heightSupport1,
            float heightSupport2,
            float altitudeH1,
            float altitudeH2);

        /// <summary>
        /// Computes one PointF. It takes g and sigm, not ga and sigm0, in an order that differs
        /// from GetPointsOfWire, and all five parameters are floats, so a swapped argument still
        /// compiles.
        /// </summary>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        PointF GetPointOfWire
        (
            float sigm, 
            float x, 
            float g,
            float y0,
            float x0);
        /// <summary>
        /// Takes the barrier as separate floats (x, barrierHeight, barrierAltitude) rather than as
        /// an IBarrier, together with the same span block as GetDistanceToBarriers.
        /// </summary>
        [LogLevel(ELogLevel.Important)]
        [LogEvent(EEventLogging.AfterException)]
        float HeightBarrierToWire(
            IEnumerable<IRelief> reliefs,
            float x,
            float sagSmall,
            float sagBig,
            float lengthSmallSpan,
            float lengthBigSpan,
            float ga,
            float sigm0,
            float heightSupport1,
            float heightSupport2,
            float barrierHeight,
            float barrierAltitude,
            float altitudeH1,
            float altitudeH2);

    }
}
