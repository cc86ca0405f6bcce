/*
 * Selects how barriers are measured: by sea-level height or by distance from the wire. Altitude
 * equals ByBasement.
 */
using System.ComponentModel;

namespace SYVIRO.Calculate.Enums
{
    public enum ECalculateBarrierMode
    {
        [Description("По высоте от уровня моря")]
        ByBasement,

        [Description("По расстоянию от провода")]
        ByWireDistance,

        [Description("По высоте от уровня моря")]
        Altitude = ByBasement
    }
}
