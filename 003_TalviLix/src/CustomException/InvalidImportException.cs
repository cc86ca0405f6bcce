/*
 * Exception for import failures, optionally carrying a message; adds no members of its own.
 */
using System;

namespace SYVIRO.Models.CustomException
{
    public class InvalidImportException: Exception
    {
        public InvalidImportException(): base()
        {

        }

        public InvalidImportException(string message): base(message)
        {

        }
    }
}
