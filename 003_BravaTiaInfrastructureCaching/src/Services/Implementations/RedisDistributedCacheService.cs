/*
 * Adds no behavior to the base cache service: it forwards its arguments, and its separate service
 * type lets the Redis-backed cache be injected alongside the memory-backed one.
 */
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Logging;
using BravaTia.Infrastructure.Caching.Services.Interfaces;
using StackExchange.Redis;

namespace BravaTia.Infrastructure.Caching.Services.Implementations
{
    public class RedisDistributedCacheService : DistributedCacheService, IRedisDistributedCacheService
    {
        public RedisDistributedCacheService(IDistributedCache distributedCache, ILogger logger, IConnectionMultiplexer? connectionMultiplexer = null)
            : base(distributedCache, logger, connectionMultiplexer) { }
    }
}
