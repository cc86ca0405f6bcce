using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Enums;
using SYVIRO.Calculate.Logger.Attributes;
using System.Linq;

namespace SYVIRO.Calculate.CalculatePart.Coeffs
{
    /// <summary>
    /// Интерфейс, отвечающий за формулы расчета коэффициентов
    /// </summary>
    interface ICoeffsCalc : IApiCalc
    {
        #region Расчет коэффициента кинематической вязкости воздуха
        /// <summary>
        ///Расчет коэффициента кинематической вязкости воздуха
        /// </summary>
        /// <returns></returns>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float CoeffKinematicNugaAir(float tAir);
        #endregion

        #region Расчет коэффициента теплопроводности воздуха
        /// <summary>
        /// Расчет коэффициента теплопроводности воздуха
        /// </summary>
        /// <returns></returns>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float CoeffLyambdaAir(float tAir);
        #endregion

        #region Расчет поправочного коэффициента, учитывающего уменьшение силы натяжения провода
        /// <summary>
        /// Расчет поправочного коэффициента, учитывающего уменьшение силы натяжения провода
        /// </summary>
        /// <param name="lengthSpan">Длина пролета</param>
        /// <returns></returns>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float CoeffKpr(float lengthSpan);
        #endregion

        #region Расчет  Поправка на рельеф местности альфа-c
        /// <summary>
        /// Расчет Поправка на рельеф местности
        /// </summary>
        /// <returns></returns>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float CoeffAlfaC(float speedWind);
        #endregion

        #region Расчет приведенного модуля упругости провода E
        /// <summary>
        /// Расчет приведенного модуля упругости провода  
        /// </summary>
        /// <param name="wire">Входной провод</param>
        /// <returns></returns>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float CoeffEWire(IWire wire);
        #endregion

        #region Расчет коэффициента линейного расширения провода
        /// <summary>
        /// Расчет коэффициента линейного расширения провода
        /// </summary>
        /// <param name="wire">Входной провод</param>
        /// <returns></returns>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float CoeffIncrementLengthWire(IWire wire);
        #endregion

        #region Расчет поверхностного эффекта
        /// <summary>
        /// Расчет поверхностного эффекта
        /// </summary>
        /// <returns></returns>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float Kp(IWire wire);
        #endregion

        #region  Расчет поправочного коэффициента, учитывающего скручивание проводов, Km
        /// <summary>
        /// Расчет поправочного коэффициента, учитывающего скручивание проводов, Km
        /// </summary>
        /// <returns></returns>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float Km(IWire wire);
        #endregion

        #region Bc, учитывающего изменение активного сопротивления, обусловленное изменением температуры
        /// <summary>
        /// Bc, учитывающего изменение активного сопротивления, обусловленное изменением температуры
        /// </summary>
        /// <returns></returns>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float Bc(ETypeWire typeWire);
        #endregion

        #region Cud
        /// <summary>
        /// CUD, используемое при корректировке длительно допустимого тока на температуру согласно ТКУ
        /// </summary>
        /// <returns></returns>
        [LogLevel(ELogLevel.All)]
        [LogEvent(EEventLogging.AfterException)]
        float Cud(ETypeWire typeWire);
        #endregion       
    }
}
