using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Logger.Attributes;
using SYVIRO.Calculate.Models;

namespace SYVIRO.Calculate.CalculatePart.Alfa
{
    /// <summary>
    /// Интерфейс, отвечающий за расчет альфы температур
    /// </summary>
    interface IAlfaCalc : IApiCalc
    {
        #region Общий коэффициент теплоотдачи
        /// <summary>
        /// Общий коэффициент теплоотдачи
        /// </summary>
        /// <param name="tWire">Температура провода</param>
        /// <param name="tAir">Температура воздуха</param>
        /// <param name="vWind">Скорость ветра</param>
        /// <param name="directionWind">Угол между направлениями ветра и проводом (поперечная составляющая), град</param>
        /// <param name="dWire">Внешний диаметр, см</param>
        /// <param name="dWireEq">Эквивалентный диаметр провода, см</param>
        /// <param name="inter">Промежуточные результаты</param>
        /// <returns></returns>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float AlfaT(float tWire, float tAir, float vWind, float directionWind, float dWire, float dWireEq, CalcIntermediate inter = null);
        #endregion

        #region Коэффициент теплоотдачи, учитывающий действие теплового излучения
        /// <summary>
        /// Коэффициент теплоотдачи, учитывающий действие теплового излучения
        /// </summary>
        /// <param name="tWire">Температура провода</param>
        /// <param name="tAir">Температура воздуха</param>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float AlfaL(float tWire, float tAir, CalcIntermediate inter = null);
        #endregion

        #region Коэффициент теплоотдачи, учитывающий действие конвекции
        /// <summary>
        /// Коэффициент теплоотдачи, учитывающий действие конвекции
        /// </summary>
        /// <param name="nu">Критерий Нуссельта</param>
        /// <param name="coeffLyambdaAir">Теплопроводность воздуха</param>
        /// <param name="dWire">Диаметр провода, м</param>
        /// <returns></returns>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float AlfaK(float nu, float coeffLyambdaAir, float dWire);
        #endregion
    }
}
