/*
 * Wraps IMemoryCache behind ICloudBrokerAgentCache, giving typed reads, writes with optional
 * expiration, and removal by string key.
 */
using Microsoft.Extensions.Caching.Memory;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Services.CacheService;

public class CloudBrokerAgentCache : ICloudBrokerAgentCache
{
    private readonly IMemoryCache _memoryCache;

    public CloudBrokerAgentCache(IMemoryCache memoryCache)
    {
        _memoryCache = memoryCache;
    }

    /// <inheritdoc />
    public T? GetData<T>(string key)
    {
        // A missing key and a stored value that is not a T both yield default, which is null for
        // reference types.
        return _memoryCache.TryGetValue(key, out T? value) ? value : default;
    }

    /// <inheritdoc />
    public void SetData<T>(string key, T value, TimeSpan? absoluteExpiration = null, TimeSpan? slidingExpiration = null)
    {
        // With neither expiration given, the options stay empty and the entry lives until evicted
        // or removed.
        var opts = new MemoryCacheEntryOptions();

        if (absoluteExpiration.HasValue)
            opts.SetAbsoluteExpiration(absoluteExpiration.Value);

        if (slidingExpiration.HasValue)
            opts.SetSlidingExpiration(slidingExpiration.Value);

        // Set overwrites any existing entry under the same key.
        _memoryCache.Set(key, value, opts);
    }

    /// <inheritdoc />
    public void Remove(string key)
    {
        _memoryCache.Remove(key);
    }
}
