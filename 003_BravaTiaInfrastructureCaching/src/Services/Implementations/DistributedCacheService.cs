/*
 * Wraps a distributed cache behind typed get, set, remove and read-through operations, for single
 * keys and for key collections. Every storage call goes through one DistributedCacheServiceHelper
 * built in the constructor, which receives the cache, a key prefix, the logger and an optional
 * Redis multiplexer. Each public method catches any exception, logs the value type, key or count
 * with the message, and rethrows it, so callers still see the failure. The get-or-refresh methods
 * and the single-key get-and-remove call the public get, set and remove methods, so a failure
 * inside them is logged twice: once by the inner method and once by the outer one.
 */
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Logging;
using BravaTia.Infrastructure.Caching.Helpers;
using BravaTia.Infrastructure.Caching.Services.Interfaces;
using BravaTia.Infrastructure.Utils.Extensions;
using StackExchange.Redis;
using System.Diagnostics.CodeAnalysis;

namespace BravaTia.Infrastructure.Caching.Services.Implementations
{
    /// <summary>
    /// Two subclasses reuse it unchanged for the hybrid registration, and the memory-only
    /// registration creates this type directly as a singleton.
    /// </summary>
    public class DistributedCacheService : IDistributedCacheService
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Does the actual cache reads, writes and removals; every method here reaches the cache
        /// only through it.
        /// </summary>
        private readonly DistributedCacheServiceHelper _serviceHelper;

        /// <summary>
        /// The key prefix is resolved once, from the entry assembly name with dots turned into
        /// colons and spaces removed ('Shop.Api' becomes 'Shop:Api'), or 'UnknownService' when
        /// there is no name; the multiplexer stays null unless one is passed, as in the memory-only
        /// registration.
        /// </summary>
        public DistributedCacheService(IDistributedCache distributedCache, ILogger logger, IConnectionMultiplexer? connectionMultiplexer = null)
        {
            _logger = logger;
            _serviceHelper = new DistributedCacheServiceHelper(
                distributedCache,
                CacheKeyBuilder.ResolveServiceNamePrefix(),
                _logger,
                connectionMultiplexer);
        }

        public async Task<TValue?> GetAsync<TValue>(string key, CancellationToken cancellationToken = default)
        {
            try
            {
                return await _serviceHelper.GetAsync<TValue>(key, cancellationToken);
            }
            catch (Exception exception)
            {
                // Logs and then rethrows with the original stack, so callers still get the
                // exception; the composite methods below call this method and log the same failure
                // again.
                _logger.LogError(
                    "Failed to retrieve the data: {valueName} using the key: {key} from the cache. Reason: {exceptionMessage}",
                    typeof(TValue).GetUserFriendlyTypeName(),
                    key,
                    exception.Message);

                throw;
            }
        }

        public async Task<IDictionary<string, TValue>> GetAsync<TValue>(ICollection<string> keys, CancellationToken cancellationToken = default)
        {
            try
            {
                return await _serviceHelper.GetAsync<TValue>(keys, cancellationToken);
            }
            catch (Exception exception)
            {
                _logger.LogError(
                    "Failed to retrieve all cached items of the data type: {valueName} from the cache. Reason: {exceptionMessage}",
                    typeof(TValue).GetUserFriendlyTypeName(),
                    exception.Message);

                throw;
            }
        }

        public async Task<TValue> GetOrRefreshAsync<TValue>(string key, Func<Task<TValue>> dataRetrievalOnCacheMissFunc,
            DistributedCacheEntryOptions timeExpirationOptions, CancellationToken cancellationToken = default)
        {
            try
            {
                var cachedValue = await GetAsync<TValue>(key, cancellationToken);
                // A cached null or default value counts as a miss, for value types as well as
                // reference types.
                if (!EqualityComparer<TValue>.Default.Equals(cachedValue, default))
                {
                    return cachedValue!;
                }

                var retrievedValue = await dataRetrievalOnCacheMissFunc();
                
                // For a non-nullable value type this comparison is always false, so only reference
                // and nullable types can reach the throw; the exception is caught below, logged
                // and rethrown, and nothing is written.
                if (retrievedValue == null!)
                {
                    throw new InvalidOperationException(
                        $"Data retrieval function returned null for key: {key}. Cannot cache null value.");
                }
                
                // Caches the fresh value before returning it; if the write throws, the caller gets
                // the exception instead of the retrieved value.
                await SetAsync(key, retrievedValue, timeExpirationOptions, cancellationToken);

                return retrievedValue;
            }
            catch (Exception exception)
            {
                _logger.LogError(
                    "Failed to retrieve or refresh the data: {valueName} using the key: {key} from the cache. Reason: {exceptionMessage}",
                    typeof(TValue).GetUserFriendlyTypeName(),
                    key,
                    exception.Message);

                throw;
            }
        }

        public async Task<TValue> GetOrRefreshAsync<TValue>(string key, Func<Task<TValue>> dataRetrievalOnCacheMissFunc, int expirationTimeInMinutes,
            CancellationToken cancellationToken = default)
        {
            // The minute count becomes an absolute lifetime: 15 makes the entry expire 15 minutes
            // after the write, whatever reads happen. A zero or negative count makes the options
            // setter throw ArgumentOutOfRangeException before the cache is touched.
            return await GetOrRefreshAsync(key, dataRetrievalOnCacheMissFunc,
                new DistributedCacheEntryOptions
                {
                    AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(expirationTimeInMinutes)
                }, cancellationToken);
        }

        public async Task<IDictionary<string, TValue>> GetOrRefreshAsync<TValue>(ICollection<string> keys,
            Func<ICollection<string>, Task<IDictionary<string, TValue>>> dataRetrievalOnCacheMissFunc,
            DistributedCacheEntryOptions timeExpirationOptions, CancellationToken cancellationToken = default)
        {
            // The type name is computed before the try block so the catch block can use it.
            var valueName = typeof(TValue).GetUserFriendlyTypeName();

            try
            {
                var cachedItems = await GetAsync<TValue>(keys, cancellationToken);

                // A key counts as missing when the bulk read returned no entry for it. With keys
                // a, b and c and only a cached, the retrieval function receives [b, c]. Duplicate
                // input keys stay duplicated in this list.
                var missingKeys = keys.Where(key => !cachedItems.ContainsKey(key)).ToList();
                if (!missingKeys.Any())
                {
                    return cachedItems;
                }

                var retrievedItems = await dataRetrievalOnCacheMissFunc(missingKeys);
                // A short result only produces a warning: keys the function did not return are
                // left out of the result and are not cached.
                if (retrievedItems.Count < missingKeys.Count)
                {
                    _logger.LogWarning(
                        "Data retrieval function returned only {retrievedCount} out of {missingKeysCount} requested items of data type: {valueName}.",
                        retrievedItems.Count,
                        missingKeys.Count,
                        valueName);
                }
                
                // With nothing to store, the partial result from the cache is returned without a
                // write.
                if (retrievedItems.Count == 0)
                {
                    return cachedItems;
                }
                
                await SetAsync(retrievedItems, timeExpirationOptions, cancellationToken);

                // Fresh items are merged in only after they are stored, and the indexer overwrites
                // existing entries. Any extra keys the function returned beyond those requested
                // are cached and returned as well. With a cached and b retrieved, the result holds
                // both a and b.
                foreach (var retrievedItem in retrievedItems)
                {
                    cachedItems[retrievedItem.Key] = retrievedItem.Value;
                }

                return cachedItems;
            }
            catch (Exception exception)
            {
                _logger.LogError(
                    "Failed to retrieve or refresh {keysCount} items of data type: {valueName} from the cache. Reason: {exceptionMessage}",
                    keys.Count,
                    valueName,
                    exception.Message);

                throw;
            }
        }

        public async Task<IDictionary<string, TValue>> GetOrRefreshAsync<TValue>(ICollection<string> keys,
            Func<ICollection<string>, Task<IDictionary<string, TValue>>> dataRetrievalOnCacheMissFunc, int expirationTimeInMinutes,
            CancellationToken cancellationToken = default)
        {
            // Uses the same conversion as the single-key minute overload: 10 gives each newly
            // retrieved item an absolute lifetime of 10 minutes from its write, while items
            // already in the cache keep their existing expiry.
            return await GetOrRefreshAsync(keys, dataRetrievalOnCacheMissFunc,
                new DistributedCacheEntryOptions
                {
                    AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(expirationTimeInMinutes)
                }, cancellationToken);
        }


        public async Task<TValue?> GetAndRemoveAsync<TValue>(string key, CancellationToken cancellationToken = default)
        {
            var valueName = typeof(TValue).GetUserFriendlyTypeName();

            try
            {
                var cachedValue = await GetAsync<TValue>(key, cancellationToken);
                // For a non-nullable value type cachedValue is never null, so this branch is
                // skipped and RemoveAsync always runs.
                if (cachedValue is null)
                {
                    _logger.LogDebug(
                        "Due to the absence of the data in the cache, the data: {valueName} with the key: {key} cannot be removed from the cache.",
                        valueName,
                        key);
                    return cachedValue;
                }

                // The removal result is ignored, so the value is returned even if nothing was
                // deleted; a failed removal throws even though the read succeeded.
                await RemoveAsync(key, cancellationToken);
                return cachedValue;
            }
            catch (Exception exception)
            {
                _logger.LogError(
                    "Failed to retrieve and remove the data: {valueName} using the key: {key} from the cache. Reason: {exceptionMessage}",
                    valueName,
                    key,
                    exception.Message);

                throw;
            }
        }

        public async Task<IDictionary<string, TValue>> GetAndRemoveAsync<TValue>(ICollection<string> keys,
            CancellationToken cancellationToken = default)
        {
            var valueName = typeof(TValue).GetUserFriendlyTypeName();

            try
            {
                var cachedItems = await GetAsync<TValue>(keys, cancellationToken);
                if (cachedItems.Count == 0)
                {
                    _logger.LogDebug(
                        "No cached items of type: {valueName} found for the provided {keysCount} key(s). Nothing to remove from the cache.",
                        valueName,
                        keys.Count);
                    return cachedItems;
                }

                // Removes only the keys that were found and calls the helper directly, so a
                // removal failure is logged once, by this method; the returned count is ignored.
                await _serviceHelper.RemoveAsync(cachedItems.Keys, cancellationToken);

                return cachedItems;
            }
            catch (Exception exception)
            {
                _logger.LogError(
                    "Failed to retrieve and remove items of type: {valueName} from the cache. Reason: {exceptionMessage}",
                    valueName,
                    exception.Message);

                throw;
            }
        }

        public async Task<bool> SetAsync<TValue>(string key, TValue? value, DistributedCacheEntryOptions timeExpirationOptions, CancellationToken cancellationToken = default)
        {
            try
            {
                return await _serviceHelper.SetAsync(key, value, timeExpirationOptions, cancellationToken);
            }
            catch (Exception exception)
            {
                _logger.LogError(
                    "Failed to save the data: {valueName} using the key: {key} in the cache. Reason: {exceptionMessage}",
                    typeof(TValue).GetUserFriendlyTypeName(),
                    key,
                    exception.Message);
                
                throw;
            }
        }

        /// <summary>
        /// Like the other minute overloads, this one has no try block, so an invalid minute count
        /// throws without being logged; valid counts reach the overload that logs.
        /// </summary>
        public async Task<bool> SetAsync<TValue>(string key, TValue? value, int expirationTimeInMinutes, CancellationToken cancellationToken = default)
        {
            return await SetAsync(key, value,
                new DistributedCacheEntryOptions
                {
                    AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(expirationTimeInMinutes)
                }, cancellationToken);
        }

        /// <summary>
        /// The bulk write reports one bool for the whole dictionary, and the error log records only
        /// the item count, not the keys.
        /// </summary>
        public async Task<bool> SetAsync<TValue>(IDictionary<string, TValue> items, DistributedCacheEntryOptions timeExpirationOptions, CancellationToken cancellationToken = default)
        {
            try
            {
                return await _serviceHelper.SetAsync(items, timeExpirationOptions, cancellationToken);
            }
            catch (Exception exception)
            {
                _logger.LogError(
                    "Failed to save {itemCount} items of data type: {valueName} in the cache. Reason: {exceptionMessage}",
                    items.Count,
                    typeof(TValue).GetUserFriendlyTypeName(),
                    exception.Message);

                throw;
            }
        }

        public async Task<bool> SetAsync<TValue>(IDictionary<string, TValue> items, int expirationTimeInMinutes, CancellationToken cancellationToken = default)
        {
            return await SetAsync(items,
                new DistributedCacheEntryOptions
                {
                    AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(expirationTimeInMinutes)
                }, cancellationToken);
        }

        public async Task<bool> RemoveAsync(string key, CancellationToken cancellationToken = default)
        {
            try
            {
                return await _serviceHelper.RemoveAsync(key, cancellationToken);
            }
            catch (Exception exception)
            {
                _logger.LogError(
                    "Failed to remove the data using the key: {key} from the cache. Reason: {exceptionMessage}",
                    key,
                    exception.Message);

                throw;
            }
        }

        /// <summary>
        /// Returns the helper's long result directly; the error log records how many keys were
        /// requested, not which ones.
        /// </summary>
        public async Task<long> RemoveAsync(ICollection<string> keys, CancellationToken cancellationToken = default)
        {
            try
            {
                return await _serviceHelper.RemoveAsync(keys, cancellationToken);
            }
            catch (Exception exception)
            {
                _logger.LogError(
                    "Failed to remove {keysCount} items from the cache. Reason: {exceptionMessage}",
                    keys.Count,
                    exception.Message);

                throw;
            }
        }
    }
}
