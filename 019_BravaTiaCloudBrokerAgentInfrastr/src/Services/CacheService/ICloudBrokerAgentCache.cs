using Microsoft.Extensions.Caching.Memory;

using System.Collections.Concurrent;

using IMemoryCache = Microsoft.Extensions.Caching.Memory.IMemoryCache;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Services.CacheService;

/// <summary>
/// Defines the contract for a cloud broker agent cache that provides methods
/// to store, retrieve, and remove typed data using string keys.
/// </summary>
/// <remarks>Implementations of this interface are intended to support in-memory or distributed caching scenarios
/// for agent data. All methods are thread-safe if the implementation is thread-safe. Data is stored and retrieved by
/// type, so callers must ensure that the type parameter matches the type used when the data was originally stored.</remarks>
public interface ICloudBrokerAgentCache
{
    /// <summary>
    /// Retrieves the value associated with the specified key and type.
    /// </summary>
    /// <typeparam name="T">The type of the value to retrieve.</typeparam>
    /// <param name="key">The key identifying the cached value.</param>
    /// <returns>The value associated with the key, or null if not found.</returns>
    T GetData<T>(string key);

    /// <summary>
    /// Sets the value associated with the specified key and type, with optional expiration settings.
    /// </summary>
    /// <typeparam name="T">The type of the value to store.</typeparam>
    /// <param name="key">The key with which to associate the value.</param>
    /// <param name="value">The value to be associated with the specified key.</param>
    /// <param name="absoluteExpiration">The absolute expiration time, relative to now. When set, the cache entry will expire at the specified time
    /// regardless of whether it has been accessed.</param>
    /// <param name="slidingExpiration">The sliding expiration time. When set, the cache entry will expire if it is not accessed within this time span.</param>
    void SetData<T>(string key, T value, TimeSpan? absoluteExpiration = null, TimeSpan? slidingExpiration = null);

    /// <summary>
    /// Removes the value associated with the specified key from the cloud broker agent cache.
    /// </summary>
    /// <param name="key">The unique identifier for the cached value to remove.</param>
    void Remove(string key);
}
