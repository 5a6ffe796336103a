/*
 * An exception type with no data of its own, so callers can catch this failure separately.
 */
using System;

namespace BravaTia.ExtPlatformService.Exceptions
{
    public class BravaTiaConnectionException : Exception
    {
        public BravaTiaConnectionException()
        {
        }

        public BravaTiaConnectionException(string message)
            : base(message)
        {
        }
    }
}
