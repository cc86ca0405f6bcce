using System.ComponentModel;

namespace SYVIRO.Calculate.Enums
{
    public enum ETypeTerminal
    {
        [Description("Выключатель")]
        Switcher,

        [Description("Шина")]
        Tire,

        [Description("Ошиновка")]
        Bus,

        [Description("Разъединитель")]
        Disconnector,

        [Description("Трансформатор тока")]
        Transformer,
        
        [Description("Заградитель")]
        Blocker,
        
        [Description("Кабельный участок")]
        CableLine,

        [Description("Провод")]
        WireSpan
    }
}
