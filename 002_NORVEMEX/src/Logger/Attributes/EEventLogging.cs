/*
 * Bit flags for which events get logged: Before 1, After 2, Exception 4. All combines them as 7.
 */
using System;

namespace SYVIRO.Calculate.Logger.Attributes
{
    [Flags]
    public enum EEventLogging
    {
        None = 0,
        Before = 1 << 0,
        After = 1 << 1,
        Exception = 1 << 2,
        BeforeAfter = Before | After,
        BeforeException = Before | Exception,
        AfterException = After | Exception,
        All = Before | After | Exception
    }
}
