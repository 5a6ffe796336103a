/*
 * Holds name constants for the memory-backed and Redis-backed cache variants, plus a default
 * service name.
 */
namespace BravaTia.Infrastructure.Caching.Constants
{
    internal static class DistributedCacheServiceKeyNames
    {
        #region fields

        internal const string Memory = "MemoryDistributedCache";
        internal const string Redis = "RedisDistributedCache";
        internal const string DefaultServiceName = "UnknownService";

        #endregion
    }
}
