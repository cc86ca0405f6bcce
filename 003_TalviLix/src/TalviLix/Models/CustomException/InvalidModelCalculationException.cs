using System;

namespace SYVIRO.Models.CustomException
{
    public class InvalidModelCalculationException: Exception
    {
        public InvalidModelCalculationException(): base()
        {

        }

        public InvalidModelCalculationException(string message): base(message)
        {

        }
    }
}
