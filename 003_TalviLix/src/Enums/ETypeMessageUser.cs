/*
 * Message levels Error 1, Warning 2 and Info 3; the rest are aliases.
 */
namespace SYVIRO.Models.Enums
{
    public enum ETypeMessageUser
    {
        Error  = 1,
        Warning = 2,
        Info = 3,
        Message = Info,
        Notify = Info,
        Trans = Warning,
    }
}
