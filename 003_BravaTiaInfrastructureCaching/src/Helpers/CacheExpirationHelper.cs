/*
 * Turns DistributedCacheEntryOptions into one time-to-live counted from the current UTC time, or
 * null when no expiration is set. GetExpirationTime reads the clock once and passes that instant
 * to GetAbsoluteExpiration, so the deadline and the remaining time are both measured from the same
 * moment.
 */
using Microsoft.Extensions.Caching.Distributed;
using BravaTia.Infrastructure.Caching.Models.Exceptions;

namespace BravaTia.Infrastructure.Caching.Helpers
{
    /// <summary>
    /// This class is based on implementation from <see cref="DistributedCacheEntryOptions"/> from 'Microsoft.Extensions.Caching.Distributed.DistributedCacheEntryHelpers'
    /// </summary>
    internal static class CacheExpirationHelper
    {
        internal static TimeSpan? GetExpirationTime(DistributedCacheEntryOptions options)
        {
            var utcNow = DateTimeOffset.UtcNow;

            DateTimeOffset? absoluteExpiration = GetAbsoluteExpiration(utcNow, options);
            // When both limits are set, the shorter one wins: an absolute deadline 3 minutes away
            // with a 5-minute sliding window gives 3 minutes, and a deadline 10 minutes away with
            // the same window gives 5.
            if (absoluteExpiration.HasValue && options.SlidingExpiration.HasValue)
            {
                var timeLeftForAbsoluteExpiration = absoluteExpiration.Value - utcNow;
                return timeLeftForAbsoluteExpiration <= options.SlidingExpiration.Value
                    ? timeLeftForAbsoluteExpiration
                    : options.SlidingExpiration;
            }

            return absoluteExpiration.HasValue
                ? absoluteExpiration.Value - utcNow
                : options.SlidingExpiration;
        }

        /// <summary>
        /// This method is based on 'GetAbsoluteExpiration' from 'DistributedCacheEntryOptions' (found in Microsoft.Extensions.Caching.Distributed package)
        /// </summary>
        private static DateTimeOffset? GetAbsoluteExpiration(DateTimeOffset creationTime, DistributedCacheEntryOptions options)
        {
            // A relative expiration takes precedence, but an absolute expiration at or before now
            // throws even when a relative expiration is also set.
            if (options.AbsoluteExpiration.HasValue && options.AbsoluteExpiration <= creationTime)
            {
                throw new DistributedCacheExpirationTimeException(
                    $"The absolute expiration value must be in the future. " +
                    $"Provided: {options.AbsoluteExpiration.Value:O}, Current time: {creationTime:O}.");
            }

            return options.AbsoluteExpirationRelativeToNow is not null
                ? creationTime + options.AbsoluteExpirationRelativeToNow
                : options.AbsoluteExpiration;
        }
    }
}
