/*
 * Current limit kind numbered from 1: emergency or permissible, with three aliases.
 */
namespace SYVIRO.Calculate.Enums
{
    public enum ETypeTerminalCurrent
    {
        Emergency = 1,

        Permissible,

        // ДДТН
        Max = Permissible,
        Maximum = Permissible,
        // АДТН
        Minimum = Emergency
    }
}
