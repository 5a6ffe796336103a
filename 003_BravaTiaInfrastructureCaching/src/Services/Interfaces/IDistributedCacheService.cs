using Microsoft.Extensions.Caching.Distributed;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BravaTia.Infrastructure.Caching.Services.Interfaces
{
    /// <summary>
    /// Typed cache operations for a service. Single-key methods go through IDistributedCache, while
    /// the batch overloads require a Redis connection and throw
    /// DistributedCacheConfigurationException without one.
    /// </summary>
    public interface IDistributedCacheService
    {
        #region methods

        #region get cache item(s)

        /// <summary>
        /// Gets value from the cache using the specified key.
        /// If the item is not in the cache, null is returned.
        /// </summary>
        /// <typeparam name="TValue">Value type.</typeparam>
        /// <param name="key">Cache key.</param>
        /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
        /// <returns>Cached value or null if not found.</returns>
        /// <exception cref="BravaTia.Infrastructure.Utils.Exceptions.ArgumentNullOrWhiteSpaceException">key is null, empty, or consists only of white-space characters.</exception>
        Task<TValue?> GetAsync<TValue>(string key, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets multiple items from the cache using their keys.
        /// Returns a dictionary containing only the keys that were found in the cache.
        /// Keys that don't exist in the cache are not included in the result dictionary.
        /// </summary>
        /// <typeparam name="TValue">Value type.</typeparam>
        /// <param name="keys">Collection of cache keys.</param>
        /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
        /// <returns>Dictionary of found items. Null values are not included in the dictionary.</returns>
        /// <exception cref="BravaTia.Infrastructure.Caching.Models.Exceptions.DistributedCacheConfigurationException">Thrown when Redis is not available for batch operations.</exception>
        Task<IDictionary<string, TValue?>> GetAsync<TValue>(ICollection<string> keys, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets value from the cache using the specified key.
        /// If the item is not in the cache, it is obtained using the provided data retrieval method
        /// and saved back to the cache with specified expiration options.
        /// </summary>
        /// <typeparam name="TValue">Value type.</typeparam>
        /// <param name="key">Cache key.</param>
        /// <param name="dataRetrievalOnCacheMissFunc">Function that retrieves data on cache miss.</param>
        /// <param name="timeExpirationOptions">Cache entry expiration options.</param>
        /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
        /// <returns>Cached or retrieved value.</returns>
        /// <exception cref="BravaTia.Infrastructure.Utils.Exceptions.ArgumentNullOrWhiteSpaceException">key is null, empty, or consists only of white-space characters.</exception>
        /// <exception cref="BravaTia.Infrastructure.Caching.Models.Exceptions.DistributedCacheDataRetrievalException">dataRetrievalOnCacheMissFunc returned null for a cache miss.</exception>
        Task<TValue?> GetOrRefreshAsync<TValue>(string key, Func<Task<TValue?>> dataRetrievalOnCacheMissFunc, DistributedCacheEntryOptions timeExpirationOptions, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets value from the cache using the specified key.
        /// If the item is not in the cache, it is obtained using the provided data retrieval method
        /// and saved back to the cache with the specified expiration time.
        /// </summary>
        /// <typeparam name="TValue">Value type.</typeparam>
        /// <param name="key">Cache key.</param>
        /// <param name="dataRetrievalOnCacheMissFunc">Function that retrieves data on cache miss.</param>
        /// <param name="expirationTimeInMinutes">Absolute expiration time in minutes (sliding expiration is disabled).</param>
        /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
        /// <returns>Cached or retrieved value.</returns>
        /// <exception cref="BravaTia.Infrastructure.Utils.Exceptions.ArgumentNullOrWhiteSpaceException">key is null, empty, or consists only of white-space characters.</exception>
        /// <exception cref="BravaTia.Infrastructure.Utils.Exceptions.InvalidValueException">expirationTimeInMinutes is less than 1.</exception>
        /// <exception cref="BravaTia.Infrastructure.Caching.Models.Exceptions.DistributedCacheDataRetrievalException">dataRetrievalOnCacheMissFunc returned null for a cache miss.</exception>
        Task<TValue?> GetOrRefreshAsync<TValue>(string key, Func<Task<TValue?>> dataRetrievalOnCacheMissFunc, int expirationTimeInMinutes, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets multiple items from the cache using their keys.
        /// For keys that are not found in the cache, their values are obtained using the provided data retrieval method
        /// and saved back to the cache with specified expiration options.
        /// </summary>
        /// <typeparam name="TValue">Value type.</typeparam>
        /// <param name="keys">Collection of cache keys to retrieve or refresh.</param>
        /// <param name="dataRetrievalOnCacheMissFunc">Function that retrieves data for keys on cache miss. It accepts the collection of missing keys and returns a dictionary of key-value pairs.</param>
        /// <param name="timeExpirationOptions">Cache entry expiration options.</param>
        /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
        /// <returns>Dictionary containing all requested keys with their cached or newly retrieved values.</returns>
        /// <exception cref="BravaTia.Infrastructure.Caching.Models.Exceptions.DistributedCacheConfigurationException">Thrown when Redis is not available for batch operations.</exception>
        Task<IDictionary<string, TValue?>> GetOrRefreshAsync<TValue>(ICollection<string> keys, Func<ICollection<string>, Task<IDictionary<string, TValue?>>> dataRetrievalOnCacheMissFunc, DistributedCacheEntryOptions timeExpirationOptions, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets multiple items from the cache using their keys.
        /// For keys that are not found in the cache, their values are obtained using the provided data retrieval method
        /// and saved back to the cache with the specified expiration time.
        /// </summary>
        /// <typeparam name="TValue">Value type.</typeparam>
        /// <param name="keys">Collection of cache keys to retrieve or refresh.</param>
        /// <param name="dataRetrievalOnCacheMissFunc">Function that retrieves data for keys on cache miss. It accepts the collection of missing keys and returns a dictionary of key-value pairs.</param>
        /// <param name="expirationTimeInMinutes">Absolute expiration time in minutes (sliding expiration is disabled).</param>
        /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
        /// <returns>Dictionary containing all requested keys with their cached or newly retrieved values.</returns>
        /// <exception cref="BravaTia.Infrastructure.Utils.Exceptions.InvalidValueException">expirationTimeInMinutes is less than 1.</exception>
        /// <exception cref="BravaTia.Infrastructure.Caching.Models.Exceptions.DistributedCacheConfigurationException">Thrown when Redis is not available for batch operations.</exception>
        Task<IDictionary<string, TValue?>> GetOrRefreshAsync<TValue>(ICollection<string> keys, Func<ICollection<string>, Task<IDictionary<string, TValue?>>> dataRetrievalOnCacheMissFunc, int expirationTimeInMinutes, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets value from the cache using the specified key and removes it from the cache after retrieval.
        /// If the item is not in the cache, null is returned.
        /// </summary>
        /// <typeparam name="TValue">Value type.</typeparam>
        /// <param name="key">Cache key.</param>
        /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
        /// <returns>Value from the cache or null, when value was not in the cache.</returns>
        /// <exception cref="BravaTia.Infrastructure.Utils.Exceptions.ArgumentNullOrWhiteSpaceException">key is null, empty, or consists only of white-space characters.</exception>
        Task<TValue?> GetAndRemoveAsync<TValue>(string key, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets multiple items from the cache using their keys and removes them from the cache after retrieval.
        /// Returns a dictionary containing only the keys that were found in cache. Keys that don't exist in cache are not included in the result dictionary.
        /// </summary>
        /// <typeparam name="TValue">Value type.</typeparam>
        /// <param name="keys">Collection of cache keys.</param>
        /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
        /// <returns>Dictionary of found values. Items not found in cache are not included in the dictionary.</returns>
        /// <exception cref="BravaTia.Infrastructure.Caching.Models.Exceptions.DistributedCacheConfigurationException">Thrown when Redis is not available for batch operations.</exception>
        Task<IDictionary<string, TValue?>> GetAndRemoveAsync<TValue>(ICollection<string> keys, CancellationToken cancellationToken = default);

        #endregion
        #region save data into cache

        /// <summary>
        /// Saves value in the cache using the specified key.
        /// If the key already exists, the value will be overwritten.
        /// </summary>
        /// <typeparam name="TValue">Value type.</typeparam>
        /// <param name="key">Cache key.</param>
        /// <param name="value">Value to cache.</param>
        /// <param name="timeExpirationOptions">Cache entry expiration options.</param>
        /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
        /// <returns>True if caching was successful. False, when value is null.</returns>
        /// <exception cref="BravaTia.Infrastructure.Utils.Exceptions.ArgumentNullOrWhiteSpaceException">key is null, empty, or consists only of white-space characters.</exception>
        Task<bool> SetAsync<TValue>(string key, TValue value, DistributedCacheEntryOptions timeExpirationOptions, CancellationToken cancellationToken = default);

        /// <summary>
        /// Saves value in the cache using the specified key with expiration set.
        /// If the key already exists, the value will be overwritten.
        /// </summary>
        /// <typeparam name="TValue">Value type.</typeparam>
        /// <param name="key">Cache key.</param>
        /// <param name="value">Value to cache.</param>
        /// <param name="expirationTimeInMinutes">Absolute expiration time in minutes (sliding expiration is disabled).</param>
        /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
        /// <returns>True if caching was successful. False, when value is null.</returns>
        /// <exception cref="BravaTia.Infrastructure.Utils.Exceptions.ArgumentNullOrWhiteSpaceException">key is null, empty, or consists only of white-space characters.</exception>
        /// <exception cref="BravaTia.Infrastructure.Utils.Exceptions.InvalidValueException">expirationTimeInMinutes is less than 1.</exception>
        Task<bool> SetAsync<TValue>(string key, TValue value, int expirationTimeInMinutes, CancellationToken cancellationToken = default);

        /// <summary>
        /// Saves multiple values in the cache using their keys.
        /// If any keys already exist, their values will be overwritten.
        /// </summary>
        /// <typeparam name="TValue">Value type.</typeparam>
        /// <param name="items">Dictionary of key-value pairs to cache.</param>
        /// <param name="timeExpirationOptions">Cache entry expiration options.</param>
        /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
        /// <returns>True if all items were cached successfully, false if any failed.</returns>
        /// <exception cref="BravaTia.Infrastructure.Utils.Exceptions.ArgumentNullException">items is null.</exception>
        /// <exception cref="BravaTia.Infrastructure.Caching.Models.Exceptions.DistributedCacheConfigurationException">Thrown when Redis is not available for batch operations.</exception>
        Task<bool> SetAsync<TValue>(IDictionary<string, TValue> items, DistributedCacheEntryOptions timeExpirationOptions, CancellationToken cancellationToken = default);

        /// <summary>
        /// Saves multiple values in the cache using their keys with expiration set.
        /// If any keys already exist, their values will be overwritten.
        /// </summary>
        /// <typeparam name="TValue">Value type.</typeparam>
        /// <param name="items">Dictionary of key-value pairs to cache.</param>
        /// <param name="expirationTimeInMinutes">Absolute expiration time in minutes (sliding expiration is disabled).</param>
        /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
        /// <returns>True if all items were cached successfully, false if any failed.</returns>
        /// <exception cref="BravaTia.Infrastructure.Utils.Exceptions.ArgumentNullException">items is null.</exception>
        /// <exception cref="BravaTia.Infrastructure.Utils.Exceptions.InvalidValueException">expirationTimeInMinutes is less than 1.</exception>
        /// <exception cref="BravaTia.Infrastructure.Caching.Models.Exceptions.DistributedCacheConfigurationException">Thrown when Redis is not available for batch operations.</exception>
        Task<bool> SetAsync<TValue>(IDictionary<string, TValue> items, int expirationTimeInMinutes, CancellationToken cancellationToken = default);

        #endregion
        #region remove data from cache

        /// <summary>
        /// Removes an item from the cache using the specified key.
        /// If the key does not exist, no exception is thrown.
        /// </summary>
        /// <param name="key">Cache key to remove.</param>
        /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
        /// <returns>True when action was successful.</returns>
        /// <exception cref="BravaTia.Infrastructure.Utils.Exceptions.ArgumentNullOrWhiteSpaceException">key is null, empty, or consists only of white-space characters.</exception>
        Task<bool> RemoveAsync(string key, CancellationToken cancellationToken = default);

        /// <summary>
        /// Removes multiple items from the cache using their keys.
        /// Returns the number of keys that were actually removed.
        /// If a key does not exist, it is not counted in the returned result.
        /// </summary>
        /// <param name="keys">Collection of cache keys to remove.</param>
        /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
        /// <returns>Number of keys that were actually removed.</returns>
        /// <exception cref="BravaTia.Infrastructure.Caching.Models.Exceptions.DistributedCacheConfigurationException">Thrown when Redis is not available for batch operations.</exception>
        Task<long> RemoveAsync(ICollection<string> keys, CancellationToken cancellationToken = default);

        #endregion

        #endregion
    }
}
