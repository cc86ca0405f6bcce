using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;
using SYVIRO.Calculate.Logger.Attributes;
using System.Linq;

namespace SYVIRO.Calculate.CalculatePart.Criterions
{
    /// <summary>
    /// Интерфейс, отвечающий за расчет критерий
    /// </summary>
    interface ICriterionCalc : IApiCalc
    {
        #region Расчет Критерия Рейнольдса
        /// <summary>
        /// Расчет Критерия Рейнольдса
        /// </summary>
        /// <returns></returns>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float CriterionReinolds(float v, float dWire, float nuj);
        #endregion

        #region Расчет критерия  Грасгофа
        /// <summary>
        /// Расчет критерия  Грасгофа
        /// </summary>
        /// <returns></returns>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float CriterionGrasgof(float tWire, float tAir, float dWire, float nuj);
        #endregion

        #region Расчет критерия Нуссельта
        /// <summary>
        ///  Расчет критерия Нуссельта
        /// </summary>
        /// <param name="directionWind">Угол между направлениями ветра и проводом</param>
        /// <returns></returns>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float CriterionNusselt(float directionWind, float eqRe, float gr);
        #endregion

        #region Расчет эквивалентного критерия Рейнольдса
        /// <summary>
        ///  Расчет эквивалентного критерия Рейнольдса
        /// </summary>
        /// <returns></returns>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float CriterionEquialentReinolds(float gr, float re, bool ConvectWind);
        #endregion
    }
}
