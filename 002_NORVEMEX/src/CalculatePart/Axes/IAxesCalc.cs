using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;
using SYVIRO.Calculate.Logger.Attributes;
using System.Collections.Generic;

namespace SYVIRO.Calculate.CalculatePart.Axes
{
    /// <summary>
    /// Интерфейс, отвечающий за расчет
    /// </summary>
    interface IAxesCalc : IApiCalc
    {

        #region Расчет стрелы провеса в точке х, формула 1.4.6 из ПУЭ 
        /// <summary>
        /// Стрела провеса в точке х
        /// </summary>
        /// <param name="x">Координата провода вдоль оси ОХ</param>
        /// <param name="ga1">Интенсивность результирующей нагрузки (ï 1.7.6, ï 1.7.7 или ï 1.7.12, [1]) g_01 = 9.80 - (n.3.11)  <para/>  multiline </param>
        /// <param name="sigm">Напряжение в проводе, Н/мм2 - sigma 0; </param>
        /// <returns>Стрела провеса в точке х</returns>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float Yx(float x, float ga1, float sigm);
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
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float Ay0(float altitude1, float altitude2, float heightSupport1, float heightSupport2, float sagSmall, float sagBig, float sigm0, float ga, IEnumerable<IRelief> reliefs);
        #endregion

        #region Расчет нулевой координаты дельты высот провода
        /// <summary>
        /// Расчет нулевой координаты дельты высот провода
        /// </summary>
        /// <param name="ga1">Интенсивность результирующей нагрузки (ï 1.7.6, ï 1.7.7 или ï 1.7.12, [1]) g_01 = 9.80 - (n.3.11)  <para/>  multiline </param>
        /// <param name="sigm">Напряжение в проводе, Н/мм2 - sigma 0; </param>
        /// <returns>Нулевая координата дельты высот провода</returns>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float Y0(float ga1, float sigm);

        #endregion

        #region  Расчет координат рельефа в точке x при старом расчете
        /// <summary>
        /// Метод для вычисления координаты рельефа в точке x метров
        /// </summary>
        /// <param name="reliefs">Список моделей рельефа</param>
        /// <param name="x">Координата точки</param>
        /// <param name="sagSmall">Стрела провеса наименьщего пролета</param>
        /// <param name="sagBig">Стрела провеса наибольщего пролета</param>
        /// <param name="lengthSmallSpan">Длина наименьшего пролета</param>
        /// <param name="lengthBigSpan">Длина наибольщего пролета</param>
        /// <param name="ga">Интенсивность результирующей нагрузки</param>
        /// <param name="sigm0">Напряжение в проводе Н/мм2</param>
        /// <param name="heightSupport1">Высота первой опоры</param>
        /// <param name="heightSupport2">Высота второй опоры</param>
        /// <param name="altitudeH1">Высота точки подвежа 1</param>
        /// <param name="altitudeH2">Высота точки подвежа 2</param>
        /// <param name="type">Тип рельефа летит в середину или же брать первый</param>
        /// <returns>Координаты рельефа</returns>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float yEarth(IEnumerable<IRelief> reliefs, float x, float sagSmall, float sagBig, float lengthSmallSpan, float lengthBigSpan, float ga, float sigm0, float heightSupport1, float heightSupport2, float altitudeH1, float altitudeH2, ETypeRelief? type = null);
        #endregion

        #region Расчет координат рельефа в точке x, относительно облака
        /// <summary>
        /// Метод для вычисления координаты рельефа в точке x метров, относительно облакп
        /// </summary>
        /// <param name="reliefs">Список моделей рельефа</param>
        /// <param name="x">Координата точки</param>
        /// <param name="sagSmall">Стрела провеса наименьщего пролета</param>
        /// <param name="sagBig">Стрела провеса наибольщего пролета</param>
        /// <param name="lengthSmallSpan">Длина наименьшего пролета</param>
        /// <param name="lengthBigSpan">Длина наибольщего пролета</param>
        /// <param name="ga">Интенсивность результирующей нагрузки</param>
        /// <param name="sigm0">Напряжение в проводе Н/мм2</param>
        /// <param name="heightSupport1">Высота первой опоры</param>
        /// <param name="heightSupport2">Высота второй опоры</param>
        /// <param name="altitudeH1">Высота точки подвежа 1</param>
        /// <param name="altitudeH2">Высота точки подвежа 2</param>
        /// <param name="type">Тип рельефа летит в середину или же брать первый</param>
        /// <returns>Координаты рельефа</returns>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float yEarthToX(IEnumerable<IRelief> reliefs, float x, float sagSmall, float sagBig, float lengthSmallSpan, float lengthBigSpan, float ga, float sigm0, float heightSupport1, float heightSupport2, float altitudeH1, float altitudeH2, ETypeRelief? type = null);
        #endregion

        #region  Возвращает высоту опоры относительно м.У.М.
        /// <summary>
        /// Returns the ground height at the middle of the span. The two supports are added as
        /// relief points at distances 0 and lengthSpan, and the result is interpolated between the
        /// last point left of lengthSpan / 2 and the first point at or right of it. For example,
        /// with altitudes 100 and 110, a span of 200 and one relief point at distance 80, the
        /// neighbours are the points at 80 and at 200. A null or empty list gives (altitude1 +
        /// altitude2) / 2. lengthSpan must be positive, or no left neighbour exists.
        /// </summary>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float yEarthMiddle(IEnumerable<IRelief> reliefs, float altitude1, float altitude2, float lengthSpan);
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
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float YToAltitude(float x, float sagSmall, float sagBig, float ga, float sigm0, float heightSupport1, float heightSupport2, float altitudeH1, float altitudeH2);
        #endregion
    }
}
