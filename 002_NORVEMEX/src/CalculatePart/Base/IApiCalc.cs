using SYVIRO.Calculate.Logger.Attributes;

namespace SYVIRO.Calculate.CalculatePart.Base
{
    /// <summary>
    /// Сервис, отвечающий за создание класса для расчета
    /// </summary>
    interface IApiCalc
    {
        /// <summary>
        /// Logging is switched off for this accessor, unlike the calculation methods.
        /// </summary>
        [LogLevel(ELogLevel.SwitchOff)]
        MethodsAPI API
        {
            set;
            get;
        }
    }
}
