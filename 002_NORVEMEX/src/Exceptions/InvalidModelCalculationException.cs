/*
 * Exception type that adds nothing beyond a parameterless constructor and a constructor that takes
 * a message.
 */
using System;
namespace SYVIRO.Calculate.Exceptions
{
    public class InvalidModelCalculationException : Exception
    {
        public InvalidModelCalculationException() { }

        public InvalidModelCalculationException(string message) : base(message)
        {

        }
    }
}
