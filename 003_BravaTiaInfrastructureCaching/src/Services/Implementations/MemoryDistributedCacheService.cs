/*
 * Adds no behavior to the base cache service: it forwards its arguments, and its separate service
 * type lets the memory-backed cache be injected apart from the Redis one.
 */
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Logging;
using BravaTia.Infrastructure.Caching.Services.Interfaces;
using StackExchange.Redis;

namespace BravaTia.Infrastructure.Caching.Services.Implementations
{
    public class MemoryDistributedCacheService : DistributedCacheService, IMemoryDistributedCacheService
    {
        public MemoryDistributedCacheService(IDistributedCache distributedCache, ILogger logger, IConnectionMultiplexer? connectionMultiplexer = null)
            : base(distributedCache, logger, connectionMultiplexer) { }
    }
}
