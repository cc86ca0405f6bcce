/*
 * Line end, Begin 1 or End 2; the other names alias these two.
 */
namespace SYVIRO.Models.Enums
{
    public enum EPositionTerminal
    {
        Begin = 1,
        End = 2,
        Start = Begin,
        StartLine = Begin,
        EndLine = End
    }
}
