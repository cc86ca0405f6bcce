/*
 * Chooses whether clearance norming accounts for maximum current load (Imax, 0) or ignores it (I0,
 * 1). The other three names are aliases with matching descriptions.
 */
using System.ComponentModel;

namespace SYVIRO.Calculate.Enums
{
    public enum EDistanceCurrentNorming
    {
        [Description("C учетом максимальной токовой нагрузки")]
        Imax,

        [Description("Без учета токовой нагрузки")]
        I0,

        [Description("Без учета токовой нагрузки")]
        PUE7 = I0,

        [Description("C учетом максимальной токовой нагрузки")]
        перепадНапряжения = Imax,

        [Description("Без учета токовой нагрузки")]
        равномернаяПлотностьТока = I0
    }
}
