namespace BravaTia.Infrastructure.Caching.Services.Interfaces
{
    /// <summary>
    /// The memory-backed cache of hybrid mode, injected by its own interface.
    /// </summary>
    public interface IMemoryDistributedCacheService : IDistributedCacheService
    {
    }
}
