namespace BravaTia.Infrastructure.Caching.Services.Interfaces
{
    /// <summary>
    /// The Redis-backed cache of hybrid mode, injected by its own interface.
    /// </summary>
    public interface IRedisDistributedCacheService : IDistributedCacheService
    {
    }
}
