/*
 * Wraps cache access for one service: each key is combined with the service prefix, values are
 * stored as UTF-8 JSON, and every step is logged at debug level. Single-key get, set and remove go
 * through IDistributedCache. The batch overloads bypass it and send one Redis command per key on
 * the database taken from the optional connection multiplexer, awaiting all of them together.
 * Batch calls therefore need a multiplexer. Batch saving runs in two phases, values first and
 * expirations second, and a failure in either phase makes the call return false.
 */
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Logging;
using BravaTia.Infrastructure.Caching.Extensions;
using BravaTia.Infrastructure.Utils.Extensions;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace BravaTia.Infrastructure.Caching.Helpers
{
    internal sealed class DistributedCacheServiceHelper(IDistributedCache distributedCache, string servicePrefix,
        ILogger logger, IConnectionMultiplexer? connectionMultiplexer = null)
    {
        #region fields

        /// <summary>
        /// Resolved once at construction and null when no multiplexer was passed; every batch
        /// method checks this through EnsureAvailable.
        /// </summary>
        private readonly IDatabase? _database = connectionMultiplexer?.GetDatabase();

        #endregion
        #region methods

        /// <summary>
        /// Reads one entry under the prefixed key. A miss returns default(TValue), so for a value
        /// type such as int a miss comes back as 0, not null.
        /// </summary>
        internal async Task<TValue?> GetAsync<TValue>(string key, CancellationToken cancellationToken = default)
        {
            string valueName = typeof(TValue).GetUserFriendlyTypeName();

            logger.LogDebug("Retrieving data: {valueName} using the key: {key} from the cache.", valueName, key);

            byte[]? cachedResult = await distributedCache.GetAsync(CacheKeyBuilder.BuildFullKey(servicePrefix, key),
                cancellationToken);

            if (cachedResult == null)
            {
                logger.LogDebug("There is no data: {valueName} for the key: {key} in the cache.", valueName, key);

                return default;
            }

            logger.LogDebug("The data: {valueName} was successfully retrieved using the key: {key} from the cache.",
                valueName, key);

            // The bytes are the UTF-8 JSON written by SetAsync; a payload whose shape does not
            // match TValue makes JsonSerializer throw.
            return JsonSerializer.Deserialize<TValue>(cachedResult);
        }

        /// <summary>
        /// Batch read against Redis: each prefixed key gets its own StringGetAsync, and the replies
        /// are matched back to the caller's keys by position.
        /// </summary>
        internal async Task<IDictionary<string, TValue?>> GetAsync<TValue>(ICollection<string> keys,
            CancellationToken cancellationToken = default)
        {
            // The token is checked only here and is not passed to the Redis commands. The database
            // check runs before the empty-input check, so an empty key list still throws when
            // there is no multiplexer.
            cancellationToken.ThrowIfCancellationRequested();
            _database.EnsureAvailable();

            // Copied to an array so that each caller key, its Redis key and its reply share the
            // same index.
            string[] cacheKeys = keys.ToArray();
            string valueName = typeof(TValue).GetUserFriendlyTypeName();

            if (cacheKeys.Length == 0)
            {
                logger.LogDebug("No keys provided for batch retrieval.");
                return new Dictionary<string, TValue?>();
            }

            logger.LogDebug("Retrieving {cacheKeysCount} items of data type: {valueName} from the cache.",
                cacheKeys.Length, valueName);

            var redisKeys = cacheKeys.Select<string, RedisKey>(k => CacheKeyBuilder.BuildFullKey(servicePrefix, k))
                .ToArray();
            // Task.WhenAll keeps input order, so cachedRedisValues[i] is the reply for
            // cacheKeys[i].
            var cachedRedisValues = await Task.WhenAll(redisKeys.Select<RedisKey, Task<RedisValue>>(redisKey =>
                _database!.StringGetAsync(redisKey)));

            var cachedItems = new Dictionary<string, TValue?>(cacheKeys.Length);

            for (int i = 0; i < cacheKeys.Length; i++)
            {
                string? key = cacheKeys[i];

                RedisValue redisValue = cachedRedisValues[i];

                // Misses are skipped, so the result holds only hits; for example, keys a, b and c
                // with only b stored give a one-entry dictionary.
                if (!redisValue.HasValue)
                {
                    continue;
                }

                var deserializedValue = JsonSerializer.Deserialize<TValue>((byte[])redisValue!);

                // A stored JSON null is left out as well. A key listed twice does not throw,
                // because the indexer overwrites the earlier entry.
                if (deserializedValue != null)
                {
                    cachedItems[key] = deserializedValue;
                }
            }

            logger.LogDebug("Successfully retrieved {foundCount} out of {totalCount} items of data type: {valueName} from the cache.",
                cachedItems.Count, cacheKeys.Length, valueName);

            return cachedItems!;
        }

        /// <summary>
        /// Returns true whenever the write does not throw, including for a null value, which is
        /// serialized and stored as the JSON literal null.
        /// </summary>
        internal async Task<bool> SetAsync<TValue>(string key, TValue value,
            DistributedCacheEntryOptions timeExpirationOptions, CancellationToken cancellationToken = default)
        {
            string valueName = typeof(TValue).GetUserFriendlyTypeName();

            logger.LogDebug("Saving data: {valueName} using the key: {key} in the cache.", valueName, key);

            await distributedCache.SetAsync(CacheKeyBuilder.BuildFullKey(servicePrefix, key), JsonSerializer.SerializeToUtf8Bytes(value),
                timeExpirationOptions, cancellationToken);

            logger.LogDebug("The data: {valueName} was successfully saved using the key: {key} in the cache.",
                valueName,
                key);

            return true;
        }

        /// <summary>
        /// Returns false for an empty dictionary, when any SET fails, or when no expiry can be
        /// applied. It returns true only when every key was both written and given its TTL.
        /// </summary>
        internal async Task<bool> SetAsync<TValue>(IDictionary<string, TValue> items,
            DistributedCacheEntryOptions timeExpirationOptions, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            _database.EnsureAvailable();

            string valueName = typeof(TValue).GetUserFriendlyTypeName();

            if (items.Count == 0)
            {
                logger.LogDebug("No items provided for batch storage.");
                return false;
            }

            logger.LogDebug("Saving {count} items of data type: {valueName} in the cache.", items.Count,
                valueName);

            // Keys and payloads are built once and shared by both phases, so the expiry step
            // targets exactly the keys just written.
            var itemsToSave = items.Select(item => new KeyValuePair<RedisKey, RedisValue>(
                CacheKeyBuilder.BuildFullKey(servicePrefix, item.Key),
                JsonSerializer.SerializeToUtf8Bytes(item.Value)
            )).ToArray();

            // Values are written first because EXPIRE has no effect on a key that does not exist
            // yet; a failure here skips the expiry phase.
            if (!await SaveItemsToCacheAsync(itemsToSave, items.Count, valueName))
            {
                return false;
            }

            // Between the two phases the keys exist with no TTL; if this step fails, they stay
            // cached without one.
            if (!await SetExpirationForItemsAsync(itemsToSave, timeExpirationOptions, items.Count, valueName))
            {
                return false;
            }

            logger.LogDebug("Successfully saved {itemsCount} items of data type: {valueName} in the cache.", items.Count, valueName);

            return true;
        }

        /// <summary>
        /// Returns true whenever the call completes, whether or not the key existed.
        /// </summary>
        internal async Task<bool> RemoveAsync(string key, CancellationToken cancellationToken = default)
        {
            logger.LogDebug("Removing the data with the key: {key} from the cache.", key);

            await distributedCache.RemoveAsync(CacheKeyBuilder.BuildFullKey(servicePrefix, key), cancellationToken);

            logger.LogDebug("The data was successfully removed using the key: {key} from the cache.", key);

            return true;
        }

        /// <summary>
        /// Sends one DEL per prefixed key, all concurrently, and counts only the deletions Redis
        /// confirms. For example, with keys x, x and z where only x is stored, the results are
        /// true, false and false, giving 1.
        /// </summary>
        internal async Task<long> RemoveAsync(ICollection<string> keys,
            CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            _database.EnsureAvailable();

            if (keys.Count == 0)
            {
                logger.LogDebug("No keys provided for batch removal.");
                return 0;
            }

            logger.LogDebug("Removing data for {count} keys from the cache.", keys.Count);

            var redisKeys = keys.Select(k => (RedisKey)CacheKeyBuilder.BuildFullKey(servicePrefix, k)).ToArray();

            var deleteResults = await Task.WhenAll(redisKeys.Select(redisKey => _database!.KeyDeleteAsync(redisKey)));
            int removedCount = deleteResults.Count(result => result);

            logger.LogDebug("The data was successfully removed for {removedCount} out of {totalCount} keys from the cache.",
                removedCount, keys.Count);

            return removedCount;
        }

        /// <summary>
        /// Sends one SET per item with no expiry and waits for all of them; the writes are not
        /// atomic, so some keys may already be stored when this returns false.
        /// </summary>
        private async Task<bool> SaveItemsToCacheAsync(KeyValuePair<RedisKey, RedisValue>[] items, int itemsCount, string valueName)
        {
            var setResults = await Task.WhenAll(items.Select(kvp => _database!.StringSetAsync(kvp.Key, kvp.Value)));

            int failedCount = setResults.Count(result => !result);

            if (failedCount == 0)
            {
                return true;
            }

            logger.LogWarning("Failed to save {failedCount} out of {itemsCount} items of data type: {valueName} in the cache.", failedCount, itemsCount, valueName);

            return false;
        }

        /// <summary>
        /// Applies one relative TTL, taken from CacheExpirationHelper, to every key written by
        /// SaveItemsToCacheAsync.
        /// </summary>
        private async Task<bool> SetExpirationForItemsAsync(KeyValuePair<RedisKey, RedisValue>[] items,
            DistributedCacheEntryOptions timeExpirationOptions, int itemsCount, string valueName)
        {
            TimeSpan? expirationTime = CacheExpirationHelper.GetExpirationTime(timeExpirationOptions);

            // When the options yield no TTL, no EXPIRE is sent and false is returned, even though
            // the values are already in Redis.
            if (expirationTime == null)
            {
                logger.LogWarning("No expiration time specified for {itemsCount} items of data type: {valueName}. Items were saved, but will persist indefinitely.",
                    itemsCount, valueName);
                return false;
            }

            // KeyExpireAsync returns false for a key that no longer exists, for example one
            // removed between the two phases, and that counts as a failure.
            var expireResults = await Task.WhenAll(items.Select(kvp => _database!.KeyExpireAsync(kvp.Key, expirationTime)));

            int failedToSetExpirationTimeCount = expireResults.Count(result => !result);

            if (failedToSetExpirationTimeCount == 0)
            {
                return true;
            }

            logger.LogWarning("Failed to set expiration time for {failedCount} out of {totalCount} keys in the cache. Items were saved, but will persist indefinitely.",
                failedToSetExpirationTimeCount, itemsCount);
            return false;
        }

        #endregion
    }
}
