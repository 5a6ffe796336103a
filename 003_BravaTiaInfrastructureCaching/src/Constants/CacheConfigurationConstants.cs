/*
 * Holds configuration keys for the Redis settings; the colon-separated keys address values nested
 * under the Redis section of .NET configuration.
 */
namespace BravaTia.Infrastructure.Caching.Constants
{
    internal static class CacheConfigurationConstants
    {
        #region fields

        internal const string RedisConfigurationSectionName = "Redis";
        internal const string RedisConnectionStringConfigurationSectionName = "Redis:ConnectionString";
        internal const string RedisDatabaseIndexConfigurationSectionName = "Redis:Database";

        #endregion
    }
}
