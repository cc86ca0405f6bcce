using System.ComponentModel;

namespace SYVIRO.Calculate.Enums
{
    public enum ETypeConnection
    {
        [Description("Прямое")]
        Straight,

        [Description("Параллельное")]
        Fork
    }
}
