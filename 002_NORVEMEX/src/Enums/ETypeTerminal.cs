/*
 * Kinds of terminal equipment: eight base members valued 0 to 7, plus eleven aliases that reuse
 * those values and repeat their Description, so a lookup by alias name yields the base text.
 */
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
        WireSpan,

        /// <summary>
        /// Aliases share the base value, so Enum.ToString on such a value may return any of its
        /// names. Compare values, not strings.
        /// </summary>
        [Description("Выключатель")]
        SwitchOff = Switcher,

        [Description("Выключатель")]
        KaSwitch = Switcher,

        [Description("Заградитель")]
        SeparatePhase = Blocker,

        [Description("Шина")]
        SeparatePower = Tire,

        [Description("Ошиновка")]
        Busbar = Bus,

        [Description("Разъединитель")]
        Switch = Disconnector,

        [Description("Трансформатор тока")]
        CurrentTransformer = Transformer,

        [Description("Кабельный участок")]
        Cable = CableLine,

        [Description("Кабельный участок")]
        VLCable = CableLine,

        /// <summary>
        /// Beam and Wire both map to WireSpan (7).
        /// </summary>
        [Description("Провод")]
        Beam = WireSpan,

        [Description("Провод")]
        Wire = WireSpan
    }
}
