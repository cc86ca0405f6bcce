using SYVIRO.Calculate.CalculatePart.Base;
using SYVIRO.Calculate.Contract;
using SYVIRO.Calculate.Logger;
using SYVIRO.Calculate.Logger.Attributes;
using SYVIRO.Calculate.Models;
using SYVIRO.Calculate.Models.Internal;

namespace SYVIRO.Calculate.CalculatePart.Currents
{
    /// <summary>
    /// Интерфейс, отвечающий за расчет тока при заданной допустимой температуре
    /// </summary>
    interface ICurrentCalc : IApiCalc
    {
        #region Расчет исходного тока при заданной допустимой температуре перегрева
        /// <summary>
        /// Расчет исходного тока при заданной допустимой температуре перегрева
        /// </summary>
        /// <param name="span">Пролет</param>
        /// <param name="wireTemperature">Температура провода, °С</param>
        /// <param name="airTemperature">Температура воздуха, °С</param>
        /// <param name="wire">Провод</param>
        /// <param name="condition">Высотные условия</param>
        /// <param name="inter">Промежуточные результаты расчета</param>
        /// <returns></returns>
        [LogLevel(ELogLevel.Important)]
        [LogEvent(EEventLogging.AfterException)]
        float CalculateCurrentBase(ISpan span, float wireTemperature, float? airTemperature = null, IWire wire = null, IConditionPoints condition = null, CalcIntermediate inter = null);
        #endregion

        #region Расчет тока при заданной допустимой температуре перегрева с учетом поправочного коэффициента, учитывающего скручивание проводов и ток на нит
        /// <summary>
        /// Takes a current that has already been computed and the wire count countWire. The region
        /// title ties it to the stranding correction and to the current per wire. It is logged at
        /// the Important level, like CalculateCurrentBase.
        /// </summary>
        [LogLevel(ELogLevel.Important)]
        [LogEvent(EEventLogging.AfterException)]
        float CalculateCurrentToWire(float current, int countWire);
        #endregion
    }
}
