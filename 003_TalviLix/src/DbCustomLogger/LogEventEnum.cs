/*
 * Log severity levels Exception 0, Info 1 and Warning 2, each carrying a Russian display
 * description.
 */
using System.ComponentModel;

namespace DbCustomLogger
{
    public enum LogEventEnum
    {
        [Description("Ошибка")]
        Exception = 0,
        [Description("Информационное сообщение")]
        Info = 1,
        [Description("Предупреждение")]
        Warning = 2
    }
}
