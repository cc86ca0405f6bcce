/*
 * Builds the sampled profile of a wire hanging between two supports and measures its vertical
 * clearances to the ground and to barriers. GetAllPoints fills in any sag passed as zero through
 * API.Sags and computes the vertical offset y0 through API.Axes. It samples 101 wire points
 * through GetPointsOfWire and GetPointOfWire, then scans them against API.Axes ground heights to
 * find the smallest vertical gap. Barrier clearances use the same choice of sampling start and
 * delegate to HeightBarrierToWire. Every calculation goes through the shared MethodsAPI, so API
 * must be set before any call.
 */
using GlobalLibrary;
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Models;
using SYVIRO.Calculate.Models.Internal;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SYVIRO.Calculate.CalculatePart.PointsOfWire
{
    /// <summary>
    /// Keeps no state of its own besides API; each result depends only on the arguments and the API
    /// services.
    /// </summary>
    class PointsOfWireCalc : IPointsOfWireCalc,
        IApiCalc
    {

        public MethodsAPI API { get; set; }

        public PointsOfWireCalc(MethodsAPI api)
        {
            API = api;
        }

        public WirePoints GetAllPoints(IEnumerable<IRelief> reliefs, float sigm0, float ga, float lengthSpan, float lengthSmallSpan, float lengthBigSpan,
            float deltaHWire,
            float altitude1, float heightSupport1, float altitude2, float heightSupport2,
            float sagSmall = 0, float sagBig = 0, float maxSag = 0)
        {
            WirePoints wirePoints = new WirePoints();
            
            // A sag or maxSag argument of 0 means "compute it here", so an actual sag of exactly 0
            // cannot be supplied from outside.
            if (sagSmall == 0)
            {
                sagSmall = API.Sags.Sag(sigm0, ga, lengthSmallSpan);
            }
            if (sagBig == 0)
            {
                sagBig = API.Sags.Sag(sigm0, ga, lengthBigSpan);
            }
            float x = API.Sags.XForSag(lengthSpan, lengthBigSpan);
            if (maxSag == 0)
                maxSag = API.Sags.MaxSagByX(x, lengthBigSpan, lengthSpan, sagSmall, sagBig, ga, sigm0);
            // Step that gives 100 intervals, matching the 101 samples taken in GetPointsOfWire, so
            // Points spans X = 0 to X = lengthSpan.
            float Dl = lengthSpan / 100;
            float x0;
            // If support 1 has the higher or equal top, sampling starts half the big equivalent
            // span left of curve coordinate 0, otherwise half the small one. Example:
            // lengthBigSpan 300 and lengthSpan 200 give x0 = -150, x1 = 150 and Dl = 2, so curve
            // coordinates -150..50 are sampled and shifted by x1 to X = 0..200.
            if (altitude1 + heightSupport1 >= altitude2 + heightSupport2)
                x0 = -lengthBigSpan / 2;
            else
                 x0 = -lengthSmallSpan / 2;
            float x1 = -x0;
            float y0 = API.Axes.Ay0(altitude1, altitude2, heightSupport1, heightSupport2, sagSmall, sagBig, sigm0, ga, reliefs);

            // Argument order matters: x1 fills the shift parameter and x0 the start, so samples
            // begin at curve coordinate x0 and come back shifted by x1. Result waits synchronously
            // for the async sampling.
            wirePoints.Points = API.Points.GetPointsOfWire(sigm0, Dl, ga, y0, x1, x0).Result;
            
            // hX1 and hX2 place both supports on a base at the lower altitude, so yTheor is the
            // midpoint of the straight line between the suspension points above that base.
            // Example: altitudes 100 and 95 with supports 20 and 25 give hX1 = 5 and yTheor = 5 +
            // 20 + 0.5 * (25 - 25) = 25, since both tops are at 120.
            float hX1 = 0, hX2 = 0;
            if (altitude1 > altitude2)
            {
                hX1 = altitude1 - altitude2;
                hX2 = 0;
            }
            else
            {
                hX1 = 0;
                hX2 = altitude2 - altitude1;
            }
            float yTheor = hX1 + heightSupport1 + 0.5f * (hX2 + heightSupport2 - hX1 - heightSupport1);
            
            // The mid-span ground height is re-based on the lower altitude as well, so it shares
            // yTheor's vertical origin.
            float yEarthSmDel = API.Axes.yEarthMiddle(reliefs, altitude1, altitude2, lengthSpan) - Math.Min(altitude1, altitude2);

            wirePoints.MidEarthPoint = new PointF(lengthSpan / 2, yEarthSmDel);
            wirePoints.MidPointTeoreticWire = new PointF(lengthSpan / 2, yTheor);
            // The wire's mid-span point is the chord midpoint lowered by maxSag.
            wirePoints.MidPointWire = new PointF(lengthSpan / 2, (yTheor - maxSag));
            wirePoints.LengthToEarth = Math.Abs(wirePoints.MidPointWire.Y - wirePoints.MidEarthPoint.Y);
            
            // Default minimum: the ground and wire at curve coordinate 0, both placed at X = x1.
            // These defaults are kept when no sampled point sets a minimum, for example when
            // Points is empty.
            float yEarth = API.Axes.yEarth(reliefs, 0, sagSmall, sagBig,lengthSmallSpan,lengthBigSpan,ga,sigm0,heightSupport1,heightSupport2,altitude1,altitude2) - y0;
            wirePoints.MinPointEarth = new PointF(x1, yEarth);
            wirePoints.MinPointWire = API.Points.GetPointOfWire(sigm0, 0, ga, y0, x1);
            /* ищем расстояние до земли по вертикали для т опоры подвеса */
            float minHeight = float.MaxValue;
            PointF minPointEarth = null;
            PointF minPointWire = null;
            foreach (var pw in wirePoints.Points)
            {
                // Subtracting x1 from pw.X undoes the shift added by GetPointOfWire, so yEarth
                // receives the curve coordinate. Subtracting y0 puts ground and wire on one
                // origin. The strict < keeps the first of equal gaps.
                float yearth = API.Axes.yEarth(reliefs, pw.X - x1, sagSmall, sagBig, lengthSmallSpan, lengthBigSpan, ga, sigm0, heightSupport1, heightSupport2, altitude1, altitude2) -  y0;
                if (Math.Abs(pw.Y - yearth) < minHeight)
                {
                    minHeight = Math.Abs(pw.Y - yearth);
                    minPointEarth = new PointF(pw.X, yearth);
                    minPointWire = new PointF(pw.X, pw.Y);
                }
            }
            if (minPointEarth != null && minPointWire != null)
            {
                wirePoints.MinPointEarth = minPointEarth;
                wirePoints.MinPointWire = minPointWire;
            }
            // The absolute value makes the clearance positive even when the wire point lies below
            // the ground point.
            wirePoints.MinLengthToEarth = Math.Abs(wirePoints.MinPointEarth.Y - wirePoints.MinPointWire.Y);
            return wirePoints;
        }
        //Определение координат точек провода
        public async Task<IEnumerable<PointF>> GetPointsOfWire(float sigm0, float dl, float ga,
            float y0, float x0, float x)
        {
            // ConcurrentBag collects results from parallel tasks in no particular order, so the
            // points are sorted by X once every task has finished.
            ConcurrentBag<PointF> points = new ConcurrentBag<PointF>();
            List<Task> calcPointsTasks = new List<Task>();
            // There are always 101 samples, from x to x + 100 * dl. Because tX is declared inside
            // the loop, each task captures its own value.
            for (int i = 0; i < 101; i++)
            {
                float tX = x + dl * i;

                calcPointsTasks.Add(
                    Task.Run(() =>
                    {
                        points.Add(API.Points.GetPointOfWire(sigm0, tX, ga, y0, x0));
                    })
                    );
            }
            await Task.WhenAll(calcPointsTasks.ToArray());
            return points.OrderBy(p => p.X);
        }

        public Dictionary<Guid, float> GetDistanceToBarriers(IEnumerable<IBarrier> barriers, IEnumerable<IRelief> reliefs, float sagSmall, float sagBig,
            float lengthSmallSpan, float lengthBigSpan, float ga, float sigm0, float heightSupport1, float heightSupport2, float altitudeH1, float altitudeH2)
        {
            Dictionary<Guid, float> res = new Dictionary<Guid, float>();
            foreach(var brr in barriers)
            {
                // A repeated barrier ID keeps only the distance computed last.
                if (!res.ContainsKey(brr.ID))
                {
                    res.Add(brr.ID, 0);
                }
                res[brr.ID] = API.Points.GetDistanceToBarriers(brr, reliefs, sagSmall, sagBig, lengthSmallSpan, lengthBigSpan, ga, sigm0, heightSupport1, heightSupport2, altitudeH1, altitudeH2);
            }
            return res;
        }

        public float GetDistanceToBarriers(IBarrier barrier, IEnumerable<IRelief> reliefs, float sagSmall, float sagBig,
            float lengthSmallSpan, float lengthBigSpan, float ga, float sigm0, float heightSupport1, float heightSupport2, float altitudeH1, float altitudeH2)
        {
            // Same start choice as GetAllPoints; adding barrier.Distance turns a distance measured
            // from X = 0 into the curve coordinate used by the wire formulas.
            float x0;
            if (altitudeH1 + heightSupport1 >= altitudeH2 + heightSupport2)
                x0 = -lengthBigSpan / 2;
            else
                x0 = -lengthSmallSpan / 2;
            x0 += barrier.Distance;
            float heightBarrierToWire = API.Points.HeightBarrierToWire(reliefs, x0, sagSmall, sagBig, lengthSmallSpan, lengthBigSpan, ga, sigm0, heightSupport1, heightSupport2, barrier.Height, barrier.Altitude, altitudeH1, altitudeH2); 
            return heightBarrierToWire;
        }

        //Определение координат точки по формулам провода
        public PointF GetPointOfWire(float sigm, float x, float g,
            float y0, float x0)
        {
            // Yx gives the wire height at curve coordinate x. Subtracting y0 moves it to the
            // common vertical origin, and adding x0 shifts X into span coordinates.
            float y = API.Axes.Yx(x, g, sigm) - y0;
            return new PointF(x + x0, y);
        }

        /// <summary>
        /// Расстояние по вертикали от преграды до провода
        /// </summary>
        public float HeightBarrierToWire(IEnumerable<IRelief> reliefs, float x, float sagSmall, float sagBig,
            float lengthSmallSpan, float lengthBigSpan, float ga, float sigm0, float heightSupport1, float heightSupport2, 
            float barrierHeight, float barrierAltitude, float altitudeH1, float altitudeH2)
        {
            // Positive when YToAltitude exceeds the barrier top (its altitude plus height),
            // negative when the barrier top is higher.
            return API.Axes.YToAltitude(x, sagSmall, sagBig, ga, sigm0, heightSupport1, heightSupport2, altitudeH1, altitudeH2) - barrierHeight - barrierAltitude;
        }
    }
}
