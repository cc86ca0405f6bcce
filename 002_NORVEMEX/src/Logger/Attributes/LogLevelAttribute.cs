/*
 * An attribute for methods and properties that carries an ELogLevel, set at construction and
 * changeable through Level.
 */
using System;

namespace SYVIRO.Calculate.Logger.Attributes
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class LogLevelAttribute : Attribute
    {
        public ELogLevel Level { get; set; }

        public LogLevelAttribute(ELogLevel level)
        {
            Level = level;
        }
    }
}
