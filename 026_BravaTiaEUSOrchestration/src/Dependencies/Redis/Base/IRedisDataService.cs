/*
 * Declares async operations on a Redis set of T values stored under a RedisStoreKey: checking the
 * key, adding one or many values, reading the set or one value, and removing one value or
 * everything.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BravaTia.Shared.Models.Redis;

namespace BravaTia.EUS.Orchestration.Dependencies.Redis.Base;

public interface IRedisDataService<T>
{
    Task<bool> HasKeyAsync(RedisStoreKey key);

    Task<bool> TryAddRedisSetValueAsync(RedisStoreKey key, T value);

    Task<bool> TryAddRedisSetValuesAsync(RedisStoreKey key, ICollection<T> newCollection);

    Task<IList<T>> GetRedisSetValueAsync(RedisStoreKey key);

    Task<T> GetRedisSetSingleValueAsync(RedisStoreKey key);

    Task<bool> TryRemoveFromSetAsync(RedisStoreKey key, T value);

    Task<bool> HasAdditionalItemsInDbAsync(RedisStoreKey key, ICollection<T> values);

    Task<bool> TryRemoveAll(RedisStoreKey key);
}
