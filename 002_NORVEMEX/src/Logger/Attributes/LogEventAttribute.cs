/*
 * A method-only attribute that carries an EEventLogging value, set by its constructor and
 * changeable afterwards.
 */
using System;

namespace SYVIRO.Calculate.Logger.Attributes
{
    [AttributeUsage(AttributeTargets.Method)]
    public class LogEventAttribute : Attribute
    {
        public EEventLogging Events { get; set; }
        public LogEventAttribute(EEventLogging events)
        {
            Events = events;
        }
    }
}
