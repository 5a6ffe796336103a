using System;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Common
{
    public static class RetryHelper
    {
        /// <summary>
        /// Runs the operation up to times times while it throws TException, pausing between tries;
        /// the last failure is thrown to the caller. Other exceptions are not retried.
        /// </summary>
        public static async Task RetryOnExceptionAsync<TException>(int times, TimeSpan delay, Func<Task> operation)
            where TException : Exception
        {
            var attempts = 0;
            while (true)
            {
                try
                {
                    attempts++;
                    await operation();
                    return;
                }
                catch (TException) when (attempts < times)
                {
                    await Task.Delay(delay);
                }
            }
        }
    }
}
