using SYVIRO.Calculate.Extension;
using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;
using SYVIRO.Calculate.Models.Internal;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYVIRO.Calculate.CalculatePart.Axes
{
    /// <summary>
    /// Класс, отвечающий за расчет дельт
    /// </summary>
    class AxesCalc : IAxesCalc
    {
        public MethodsAPI API { get; set; }

        public AxesCalc(MethodsAPI api)
        {
            API = api;
        }
        #region Расчет стрелы провеса в точке х, формула 1.4.6 из ПУЭ 
        /// <summary>
        /// Стрела провеса в точке х
        /// </summary>
        /// <param name="x">Координата провода вдоль оси ОХ</param>
        /// <param name="ga1">Интенсивность результирующей нагрузки (ï 1.7.6, ï 1.7.7 или ï 1.7.12, [1]) g_01 = 9.80 - (n.3.11)  <para/>  multiline </param>
        /// <param name="sigm">Напряжение в проводе, Н/мм2 - sigma 0; </param>
        /// <returns>Стрела провеса в точке х</returns>
        public float Yx(float x, float ga1, float sigm)
        {
            // Catenary with parameter y0 = sigm / ga1, equal to y0 at x = 0. For example, sigm 60
            // and ga1 0.03 give y0 = 2000; at x = 100, cosh(0.05) ≈ 1.00125, so the result is
            // about 2002.5, which is 2.5 above the lowest point.
            var y0 = API.Axes.Y0(ga1, sigm);
            return y0 * Convert.ToSingle(Math.Cosh(x / y0));
        }
        #endregion

        #region Расчет высоты точки подвеса А по параметрам провода при тяжении sigma_0
        /// <summary>
        /// Расчет высоты точки подвеса А по параметрам провода при тяжении sigma_0
        /// </summary>
        /// <param name="altitude1">Уровень точки подвеса И1, м</param>
        /// <param name="altitude2">Уровень точки подвеса И2, м</param>
        /// <param name="heightSupport1">Высота опоры 1-B1, м</param>
        /// <param name="heightSupport2">Высота опоры 2-B2, м</param>
        /// <param name="sagSmall">Стрела провеса наименшего пролета</param>
        /// <param name="sagBig">Стрела провеса наибольшего пролета</param>
        /// <param name="sigm0">Напряжение в проводе, Н/мм2 - sigma 0; </param>
        /// <param name="ga">Интенсивность результирующей нагрузки (ï 1.7.6, ï 1.7.7 или ï 1.7.12, [1]) g_01 = 9.80 - (n.3.11)  <para/>  multiline </param>
        ///<param name="reliefs"> Список профилей рельеф</param>
        /// <returns>Высота точки подвеса А по параметрам провода при тяжении sigma_0</returns>
        public float Ay0(float altitude1, float altitude2, float heightSupport1, float heightSupport2, float sagSmall, float sagBig, float sigm0, float ga, IEnumerable<IRelief> reliefs)
        {
            // tmp is the drop from suspension point 1 down to point 2, and stays 0 when point 2 is
            // at the same level or higher.
            var tmp = 0f;
            if (altitude2 < altitude1)
            {
                tmp = altitude1 - altitude2;
            }

            var y = sagBig;

            // The small-span sag is used only when point 1 (altitude plus support height) is
            // strictly lower; on a tie the big-span sag is used.
            if ((altitude1 + heightSupport1) < (altitude2 + heightSupport2))
            {
                y = sagSmall;
            }
            return sigm0 / ga + y - heightSupport1 - tmp;
        }
        #endregion

        #region Расчет нулевой координаты дельты высот провода
        /// <summary>
        /// Расчет нулевой координаты дельты высот провода
        /// </summary>
        /// <param name="ga1">Интенсивность результирующей нагрузки (ï 1.7.6, ï 1.7.7 или ï 1.7.12, [1]) g_01 = 9.80 - (n.3.11)  <para/>  multiline </param>
        /// <param name="sigm">Напряжение в проводе, Н/мм2 - sigma 0; </param>
        /// <returns>Нулевая координата дельты высот провода</returns>
        public float Y0(float ga1, float sigm)
        {
            // There is no guard here, so ga1 = 0 gives infinity, and the cosh in Yx then gives
            // NaN.
            return sigm / ga1;
        }
        #endregion

        #region Расчет координат рельефа в точке x при старом расчете
        public float yEarth(IEnumerable<IRelief> reliefs, float x, float sagSmall, float sagBig, float lengthSmallSpan, float lengthBigSpan, float ga, float sigm0, float heightSupport1, float heightSupport2, float altitudeH1, float altitudeH2, ETypeRelief? type = null)
        {
            try
            {
                // The segment search below needs the points in ascending Distance order. reliefs
                // stays a deferred query, so each Count() and ElementAt() runs the sort and the
                // filter again.
                reliefs = reliefs.OrderBy(m => m.Distance);

                if (type != null)
                {
                    reliefs = reliefs.Where(r => r.Type == type.Value);
                }
                // Two extra slots hold the wire ends at the two supports, placed before and after
                // the relief points.
                var y = new float[reliefs.Count() + 2];
                var reliefPointX = new float[reliefs.Count() + 2];
                var y0 = API.Axes.Y0(ga, sigm0);

                float yEnd;
                float xEnd;
                // The higher suspension point takes the big span's sag and half-length on the
                // left, and the lower one takes the small span's on the right.
                if ((altitudeH1 + heightSupport1) > (altitudeH2 + heightSupport2))
                {
                    y[0] = y0 + sagBig - heightSupport1;
                    reliefPointX[0] = 0f - lengthBigSpan / 2;
                    yEnd = y0 + sagSmall - heightSupport2;
                    xEnd = lengthSmallSpan / 2;
                }
                else
                {
                    y[0] = y0 + sagSmall - heightSupport1;
                    reliefPointX[0] = 0 - lengthSmallSpan / 2;
                    yEnd = y0 + sagBig - heightSupport2;
                    xEnd = lengthBigSpan / 2;
                }

                int i = 0;
                for (i = 0; i < reliefs.Count(); i++)
                {
                    var r = reliefs.ElementAt(i);
                    // Relief heights are moved into the same vertical frame as y[0] by subtracting
                    // altitudeH1. Distances are counted from the left end.
                    y[i + 1] = y[0] - altitudeH1 + r.Height;
                    reliefPointX[i + 1] = reliefPointX[0] + r.Distance;
                }
              
                y[i + 1] = yEnd;
                reliefPointX[i + 1] = xEnd;

                int number = 0;
                // An x beyond the last relief point uses the last segment, and an x before the
                // first point keeps segment 0. In both cases the interpolation receives an x
                // outside its segment.
                if (x > reliefPointX[reliefPointX.Count() - 2])
                {
                    number = reliefPointX.Count() - 2;
                }
                if (x >= reliefPointX[0] && x <= reliefPointX[reliefPointX.Count() - 1])
                {
                    for (int j = 0; j < reliefPointX.Count() - 1; j++)
                    {
                        // There is no break, so an x lying exactly on a shared point is taken by
                        // the later segment.
                        if (x >= reliefPointX[j] && x <= reliefPointX[j + 1])
                        {
                            number = j;
                        }
                    }
                }
                return Util.Interpolation(reliefPointX[number], y[number], reliefPointX[number + 1], y[number + 1], x);
            }
            catch (Exception)
            {
                throw;
            }
            return 0;
        }
        #endregion

        #region Расчет координат рельефа в точке x, относительно облака
        public float yEarthToX(IEnumerable<IRelief> reliefs, float x, float sagSmall, float sagBig, float lengthSmallSpan, float lengthBigSpan, float ga, float sigm0, float heightSupport1, float heightSupport2, float altitudeH1, float altitudeH2, ETypeRelief? type = null)
        {

            var yGabarit = API.Axes.Yx(x, ga, sigm0);

            var yReal = API.Axes.yEarth(reliefs, x, sagSmall, sagBig, lengthSmallSpan, lengthBigSpan, ga, sigm0, heightSupport1, heightSupport2, altitudeH1, altitudeH2, type);
            // The wire curve height minus the ground height at the same x.
            return yGabarit - yReal;
        }
        #endregion

        #region Возвращает высоту опоры относительно м.У.М. 

        public float yEarthMiddle(IEnumerable<IRelief> reliefs, float altitude1, float altitude2, float lengthSpan)
        {
            // With no relief points, the result is the mean of the two support altitudes.
            if (reliefs == null || reliefs.Count() == 0)
            {
                return (altitude1 + altitude2) / 2;
            }

            var halfSpan = lengthSpan / 2;
            var reliefsAll = new List<IRelief>();
            reliefsAll.AddRange(reliefs);
            // Both supports are added as end points at 0 and lengthSpan, so a neighbour exists on
            // each side of halfSpan. lengthSpan must be positive: with 0, no point lies left of
            // the half, and reliefLessLeft is null.
            reliefsAll.Add(new Relief { Height = altitude1, Distance = 0, Type = ETypeRelief.Point});
            reliefsAll.Add(new Relief { Height = altitude2, Distance = lengthSpan, Type = ETypeRelief.Point });
            reliefs = reliefsAll.OrderBy(x => x.Distance);

            // The strict < on the left and >= on the right make a point exactly at halfSpan the
            // right neighbour.
            var reliefLessLeft = reliefs.LastOrDefault(x => x.Distance < halfSpan);
            var reliefMoreRight = reliefs.FirstOrDefault(x => x.Distance >= halfSpan);


            return Util.Interpolation(reliefLessLeft.Distance, reliefLessLeft.Height, reliefMoreRight.Distance, reliefMoreRight.Height, halfSpan);
        }
        #endregion

        #region Высота провода в любой точке ( от 0 до λ) с учетом монтажной кривой
        /// <summary>
        /// Высота провода в любой точке ( от 0 до λ) с учетом монтажной кривой
        /// </summary>
        /// <param name="x">Координата провода вдоль оси ОХ</param>
        /// <param name="sagSmall">Стрела провеса наименшего пролета</param>
        /// <param name="sagBig">Стрела провеса наибольшего пролета</param>
        /// <param name="ga">Интенсивность результирующей нагрузки (ï 1.7.6, ï 1.7.7 или ï 1.7.12, [1]) g_01 = 9.80 - (n.3.11)  <para/>  multiline </param>
        /// <param name="sigm0">Напряжение в проводе, Н/мм2 - sigma 0; </param>
        /// <param name="heightSupport1">Высота опоры 1-B1, м</param>
        /// <param name="heightSupport2">Высота опоры 2-B2, м</param>
        /// <param name="altitudeH1">Уровень точки подвеса И1, м</param>
        /// <param name="altitudeH2">Уровень точки подвеса И2, м</param>
        /// <returns>Высота провода в любой точке ( от 0 до λ) с учетом монтажной кривой</returns>
        public float YToAltitude(float x, float sagSmall, float sagBig, float ga, float sigm0, float heightSupport1, float heightSupport2, float altitudeH1, float altitudeH2)
        {
            try
            {
                var y0 = API.Axes.Y0(ga, sigm0);

                // The suspension altitude minus the sag gives the level of the lowest point. The
                // big-span sag is used unless point 1 is strictly lower.
                var aye = altitudeH1 - sagBig + heightSupport1;

                if ((altitudeH1 + heightSupport1) < (altitudeH2 + heightSupport2))
                {
                    aye = altitudeH1 - sagSmall + heightSupport1;
                }

                var yx = Yx(x, ga, sigm0);

                // Adds the rise of the catenary above its lowest point, Yx - y0, which is 0 at x =
                // 0. On any exception the method returns 0 instead of throwing.
                return aye + yx - y0;
            }
            catch
            {

            }
            return 0;
        }
        #endregion
    }
}
