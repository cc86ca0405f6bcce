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
        Tspec,
        /// <summary>
        /// The implicit values 0 to 3 follow declaration order, so inserting a member renumbers
        /// stored values. The names below are aliases: I_Up is Tmax, I_Dn is Tavg, WindNormat is
        /// T99max and Specified is Tspec.
        /// </summary>
        [System.ComponentModel.Description("При наивысшей температуре окружающего воздуха")]
        I_Up = Tmax,
        [System.ComponentModel.Description("При среднегодовой температуре окружающего воздуха")]
        I_Dn = Tavg,
        [System.ComponentModel.Description("При температуре воздуха теплого периода с обеспеченностью 0.99")]
        WindNormat = T99max,
        [System.ComponentModel.Description("При заданной температуре окружающего воздуха")]
        Specified = Tspec
    }
}
