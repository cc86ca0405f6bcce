namespace SYVIRO.Calculate.Enums
{
    public enum ETypeTerminalCurrent
    {
        Emergency = 1,

        Permissible
    }
}
