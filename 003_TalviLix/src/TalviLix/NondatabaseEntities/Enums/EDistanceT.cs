namespace SYVIRO.Models.Enums
{
    /// <summary>
    /// При какой температуре норм
    /// </summary>
    public enum EDistanceTemperatureNorming
    {
        /// <summary>
        /// При наивысшей
        /// </summary>
        [System.ComponentModel.Description("При наивысшей температуре окружающего воздуха")]
        Tmax,
        /// <summary>
        /// При среднегодовой
        /// </summary>
        [System.ComponentModel.Description("При среднегодовой температуре окружающего воздуха")]
        Tavg,
        /// <summary>
        /// При температуре воздуха теплого периода с обеспеченностью 0.99 
        /// </summary>
        [System.ComponentModel.Description("При температуре воздуха теплого периода с обеспеченностью 0.99")]
        T99max,
        /// <summary>
        /// При заданной температуре
        /// </summary>
        [System.ComponentModel.Description("При заданной температуре окружающего воздуха")]
        Tspec
    }
}
