/*
 * Turns an exception into readable text. The message and stack trace are written first, then the
 * same for each inner exception in turn, through a recursive helper that fills one StringBuilder.
 */
using System;
using System.Text;

namespace SYVIRO.Calculate
{
    public static class Extensions
    {
        

        public static string GetDescription(this Exception e)
        {
            var text = new StringBuilder();
            AddException(text, e);
            return text.ToString();
        }

        private static void AddException(StringBuilder builder, Exception e)
        {
            builder.AppendLine("Сообщение: " + e.Message);
            builder.AppendLine("Stack Trace: " + e.StackTrace);

            // Recursion stops at the innermost exception. Only InnerException is followed, so an
            // AggregateException writes just its first inner exception.
            if (e.InnerException != null)
            {
                builder.AppendLine("Inner Exception");
                AddException(builder, e.InnerException);
            }
        }
    }
}
