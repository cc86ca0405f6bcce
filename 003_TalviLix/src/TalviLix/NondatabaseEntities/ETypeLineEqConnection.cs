using System.ComponentModel;

namespace SYVIRO.Models
{
    public enum ETypeLineEqConnection
    {
        [Description("Прямое - Прямое")]
        StraightStraight = 1,

        [Description("Развилка - Прямое")]
        ForkStraight = 2,

        [Description("Прямое - Развилка")]
        StraightFork = 3,

        [Description("Развилка - Развилка")]
        ForkFork = 4,

        [Description("Комбинированное - Комбинированное")]
        CombiCombi = 5,

        [Description("Комбинированное - Прямое")]
        CombiStraight = 6,

        [Description("Комбинированное - Развилка")]
        CombiFork = 7,

        [Description("Прямое - Комбинированное")]
        StraightCombi = 8,

        [Description("Развилка - Комбинированное")]
        ForkCombi = 9,
    }
}
