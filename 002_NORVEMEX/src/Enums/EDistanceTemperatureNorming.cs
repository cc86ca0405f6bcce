using System.ComponentModel;

namespace SYVIRO.Calculate.Enums
{
    public enum EDistanceTemperatureNorming
    {
        [Description("При наивысшей температуре окружающего воздуха")]
        Tmax,

        [Description("При среднегодовой температуре окружающего воздуха")]
        Tavg,

        [Description("При температуре воздуха теплого периода с обеспеченностью 0.99")]
        T99max,

        [Description("При заданной температуре окружающего воздуха")]
        Tspec,

        [Description("При наивысшей температуре окружающего воздуха")]
        TN0 = Tmax
    }
}
