/*
 * A message-only exception type that lets callers tell this failure apart from others.
 */
using System;

namespace BravaTia.ExtPlatformService.Exceptions
{
    public class EtlDbConnectionException : Exception
    {
        public EtlDbConnectionException()
        {
        }

        public EtlDbConnectionException(string message)
            : base(message)
        {
        }
    }
}
