using System.ComponentModel;

namespace SYVIRO.Calculate.Enums
{
    public enum EIceRegion
    {
        [Description("I")]
        I,

        [Description("II")]
        II,

        [Description("III")]
        III,

        [Description("IV")]
        IV,

        [Description("V")]
        V,

        [Description("VI")]
        VI,

        [Description("VII")]
        VII,

        [Description("Особый")]
        Special
    }
}
