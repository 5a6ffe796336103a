/*
 * Provides the guard that batch cache operations call before touching Redis, so a null database
 * throws a configuration exception instead of failing later with a null reference.
 */
using BravaTia.Infrastructure.Caching.Models.Exceptions;
using StackExchange.Redis;

namespace BravaTia.Infrastructure.Caching.Extensions
{
    internal static class RedisDatabaseExtensions
    {
        #region methods

        internal static void EnsureAvailable(this IDatabase? database)
        {
            if (database == null)
            {
                throw new DistributedCacheConfigurationException("Redis database is not available. Batch operations require Redis connection.");
            }
        }

        #endregion
    }
}
