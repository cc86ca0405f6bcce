/*
 * Line end connection: straight (0) or parallel (1). Single aliases Straight, while Double and
 * SplitPhase alias Fork.
 */
using System.ComponentModel;

namespace SYVIRO.Calculate.Enums
{
    public enum ETypeConnection
    {
        [Description("Прямое")]
        Straight,

        [Description("Параллельное")]
        Fork,

        [Description("Прямое")]
        Single = Straight,

        [Description("Параллельное")]
        Double = Fork,

        [Description("Параллельное")]
        SplitPhase = Fork
    }
}
