/*
 * A plain exception type with default and message constructors and nothing more.
 */
using System;

namespace BravaTia.ExtPlatformService.Exceptions
{
    public class FirebirdException : Exception
    {
        public FirebirdException()
        {
        }

        public FirebirdException(string message)
            : base(message)
        {
        }
    }
}
