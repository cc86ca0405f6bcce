/*
 * Subclass of the calculation library's same-named exception; both constructors only forward to
 * the base.
 */
using System;

namespace SYVIRO.Models.CustomException
{
    public class InvalidModelCalculationException: SYVIRO.Calculate.Exceptions.InvalidModelCalculationException
    {
        public InvalidModelCalculationException(): base()
        {

        }

        public InvalidModelCalculationException(string message): base(message)
        {

        }
    }
}
