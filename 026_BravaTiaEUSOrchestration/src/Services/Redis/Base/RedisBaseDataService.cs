using System.Text;
using BravaTia.EUS.Orchestration.Dependencies.Redis.Base;
using BravaTia.Shared;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Models.Redis;
using Newtonsoft.Json;
using StackExchange.Redis.MultiplexerPool;
using StackExchange.Redis;

namespace BravaTia.EUS.Orchestration.Services.Redis.Base;

/// <summary>
/// Base for Redis set stores of JSON-serialized T; every method catches all exceptions and returns
/// false or null instead of throwing.
/// </summary>
public class RedisBaseDataService<T> : IRedisDataService<T>
	where T : class
{
	private readonly ILogger _logger;
	/// <summary>
	/// A factory, so HasAdditionalItemsInDbAsync gets a fresh comparer on each call; the other
	/// methods compare with T.Equals instead.
	/// </summary>
	private readonly Func<IEqualityComparer<T>> _equalityComparerFactoryFunc;
	private readonly Func<Task<IReconnectableConnectionMultiplexer>> _getRedisConnection = RedisConnectionFactory
		.GetConnection;

	/// <summary>
	/// Protected, so only derived services can be built; they supply the comparer used by
	/// HasAdditionalItemsInDbAsync.
	/// </summary>
	protected RedisBaseDataService(ILogger logger, Func<IEqualityComparer<T>> equalityComparerFactoryFunc)
	{
		_logger = logger;
		_equalityComparerFactoryFunc = equalityComparerFactoryFunc;
	}

	/// <summary>
	/// Checks if the key exists in Redis
	/// </summary>
	/// <param name="key"> The Redis key </param>
	/// <returns> Whether the key exists or not </returns>
	public async Task<bool> HasKeyAsync(RedisStoreKey key)
	{
		IReconnectableConnectionMultiplexer? connection = null;
		try
		{
			// The key is stored as its JSON text, so two keys match only if they serialize to the
			// same string, property order included.
			var keyAsString = JsonConvert.SerializeObject(key);

			connection = await _getRedisConnection();
			return await connection.Connection.GetDatabase().KeyExistsAsync(keyAsString, CommandFlags.PreferReplica);
		}
		catch (Exception ex)
		{
			_logger.Error(FunctionalPart.ENUM, $"HasKeyAsync: Failed to check Redis if key {key} exists.\nError: {ex.Message}");

			// Only connection and timeout failures are retried; any other error, or a failure
			// before a connection was obtained, returns false at once.
			if (connection is null ||
				(ex is not RedisConnectionException && ex is not RedisTimeoutException))
			{
				return false;
			}

			// Each retry calls this method again after reconnecting, so the recursion depth is
			// bounded only by how often CanReconnect allows it for this connection index.
			if (RedisConnectionFactory.CanReconnect(connection.ConnectionIndex))
			{
				_logger.Warning(FunctionalPart.ENUM, "HasKeyAsync: Attempting to reconnect for the following connection: " + JsonConvert.SerializeObject(connection) + ", Redis key: " + JsonConvert.SerializeObject(key));
				await connection.ReconnectAsync();

				return await HasKeyAsync(key);
			}

			_logger.Error(FunctionalPart.ENUM, "HasKeyAsync: Too many reconnect attempts have failed. Something wrong with connection: " + JsonConvert.SerializeObject(connection) + ", Redis key: " + JsonConvert.SerializeObject(key));
			return false;
		}
	}

	/// <summary>
	/// Tries to add a value to Redis, for the specified key
	/// </summary>
	/// <param name="key"> The Redis key. </param>
	/// <param name="value"> The new value</param>
	/// <returns> Whether the items were added or not. </returns>
	public async Task<bool> TryAddRedisSetValueAsync(RedisStoreKey key, T value)
	{
		IReconnectableConnectionMultiplexer? connection = null;
		try
		{
			var keyAsString = JsonConvert.SerializeObject(key);
			var valueAsJson = JsonConvert.SerializeObject(value);

			connection = await _getRedisConnection();
			// Read from a replica may lag the primary, so a value written just before can be
			// missing here and get added as a duplicate.
			var redisStoreValuesForKey = await connection.Connection.GetDatabase().SetMembersAsync(keyAsString, CommandFlags.PreferReplica);

			//	If empty do this logic
			if (redisStoreValuesForKey.Length == 0)
			{
				// SetAddAsync waits for the server's answer, so this return value shows whether the
				// member was added.
				return await connection.Connection.GetDatabase().SetAddAsync(keyAsString, valueAsJson);
			}

			//	Else
			var deserializedItemList = redisStoreValuesForKey
				.ToStringArray()
				.Select((a, i) => new KeyValuePair<int, T>(i, JsonConvert.DeserializeObject<T>(a)))
				.Where(kvp => kvp.Value.Equals(value))
				.ToList();

			//	If the item to add doesn't match any of the existing ones, then add it...
			if (deserializedItemList.IsNullOrEmpty())
			{
				return await connection.Connection.GetDatabase().SetAddAsync(keyAsString, valueAsJson);
			}

			//	Else, first remove it, and then add it, to reset timestamps?... basically first entry determines timestamp
			var indexesForItemsToRemove = deserializedItemList
				.Select(kvp => kvp.Key)
				.ToArray();
			// Matched by T.Equals, the stored JSON may differ from the new one, e.g. an older
			// activity time, so the old members are removed before the new one is added.
			var redisItemsToDelete = indexesForItemsToRemove.Select(index => redisStoreValuesForKey[index]).ToArray();

			// Remove then add run as two commands, not a transaction, so a reader between them can
			// see neither entry.
			await connection.Connection.GetDatabase().SetRemoveAsync(keyAsString, redisItemsToDelete);
			return await connection.Connection.GetDatabase().SetAddAsync(keyAsString, valueAsJson);
		}
		catch (Exception ex)
		{
			_logger.Error(FunctionalPart.ENUM, $"TryAddRedisSetValueAsync: Failed to set value from Redis for key {key}, with value {value}.\nError: {ex.Message}");

			if (connection is null ||
				(ex is not RedisConnectionException && ex is not RedisTimeoutException))
			{
				return false;
			}

			if (RedisConnectionFactory.CanReconnect(connection.ConnectionIndex))
			{
				_logger.Warning(FunctionalPart.ENUM, "TryAddRedisSetValueAsync: Attempting to reconnect for the following connection: " + JsonConvert.SerializeObject(connection) + ", Redis key: " + JsonConvert.SerializeObject(key));
				await connection.ReconnectAsync();

				return await TryAddRedisSetValueAsync(key, value);
			}

			_logger.Error(FunctionalPart.ENUM, "TryAddRedisSetValueAsync: Too many reconnect attempts have failed. Something wrong with connection: " + JsonConvert.SerializeObject(connection) + ", Redis key: " + JsonConvert.SerializeObject(key));
			return false;
		}
	}

	/// <summary>
	/// Tries to add a collection with items to Redis, for the specified key. Existing entries equal to new ones are replaced.
	/// </summary>
	/// <param name="key"> The Redis key. </param>
	/// <param name="newCollection"> The collection with values </param>
	/// <returns> Whether the items were added or not. </returns>
	public async Task<bool> TryAddRedisSetValuesAsync(RedisStoreKey key, ICollection<T> newCollection)
	{
		IReconnectableConnectionMultiplexer? connection = null;
		try
		{
			var keyAsString = JsonConvert.SerializeObject(key);
			// Serialized before connecting so a serialization error never triggers a reconnect; an
			// empty collection reaches SetAddAsync with no members.
			var newRedisValues = newCollection.Select(JsonConvert.SerializeObject).Select(json => (RedisValue)Encoding.UTF8.GetBytes(json)).ToArray();

			connection = await _getRedisConnection();
			var redisStoreValuesForKey = await connection.Connection.GetDatabase().SetMembersAsync(keyAsString, CommandFlags.PreferReplica);

			//	If empty do this logic
			if (redisStoreValuesForKey.Length == 0)
			{
				await connection.Connection.GetDatabase().SetAddAsync(keyAsString, newRedisValues, CommandFlags.FireAndForget);
				// Always true after the add because FireAndForget gives no server result to
				// report.
				return true;
			}

			//	Get all the existing items in Redis (deserialized) for the key, which are equal with the corresponding new items.
			var deserializedItemList = redisStoreValuesForKey
				.ToStringArray()
				.Select((a, i) => new KeyValuePair<int, T>(i, JsonConvert.DeserializeObject<T>(a)))
				.Where(kvp => newCollection.Any(v => v.Equals(kvp.Value)))
				.ToList();

			//	If none are equal, then add them...
			if (deserializedItemList.IsNullOrEmpty())
			{
				await connection.Connection.GetDatabase().SetAddAsync(keyAsString, newRedisValues, CommandFlags.FireAndForget);
				return true;
			}

			{
				//	Delete all the items in redis that will be replaced by the new values to reset timestamps so that User Admin displays correct activeness for users...
				var indexesForItemsToRemove = deserializedItemList.Select(kvp => kvp.Key).ToList();
				// Index list Contains is linear, so this is quadratic in the matches; fine for
				// small sets.
				var redisItemsToDelete = redisStoreValuesForKey.Where((_, i) => indexesForItemsToRemove.Contains(i)).ToArray();

				await connection.Connection.GetDatabase().SetRemoveAsync(keyAsString, redisItemsToDelete);

				// All new values are added, not just the replacements, so non-matching new items
				// are also inserted here.
				await connection.Connection.GetDatabase().SetAddAsync(keyAsString, newRedisValues, CommandFlags.FireAndForget);
				return true;
			}
		}
		catch (Exception ex)
		{
			_logger.Error(FunctionalPart.ENUM, $"TryAddRedisSetValuesAsync: Failed to set value from Redis for key {key}, with value {newCollection}.\nError: {ex.Message}");

			if (connection is null ||
				(ex is not RedisConnectionException && ex is not RedisTimeoutException))
			{
				return false;
			}

			if (RedisConnectionFactory.CanReconnect(connection.ConnectionIndex))
			{
				_logger.Warning(FunctionalPart.ENUM, "TryAddRedisSetValuesAsync: Attempting to reconnect for the following connection: " + JsonConvert.SerializeObject(connection) + ", Redis key: " + JsonConvert.SerializeObject(key));
				await connection.ReconnectAsync();

				return await TryAddRedisSetValuesAsync(key, newCollection);
			}

			_logger.Error(FunctionalPart.ENUM, "TryAddRedisSetValuesAsync: Too many reconnect attempts have failed. Something wrong with connection: " + JsonConvert.SerializeObject(connection) + ", Redis key: " + JsonConvert.SerializeObject(key));
			return false;
		}
	}

	/// <summary>
	/// Retrieves all values for a Redis key
	/// </summary>
	/// <param name="key"> The Redis key </param>
	/// <returns> The collection of values. If there is a problem then returns null. </returns>
	public async Task<IList<T>?> GetRedisSetValueAsync(RedisStoreKey key)
	{
		IReconnectableConnectionMultiplexer? connection = null;
		try
		{
			var keyAsString = JsonConvert.SerializeObject(key);

			connection = await _getRedisConnection();
			var redisStoreValues = await connection.Connection.GetDatabase().SetMembersAsync(keyAsString, CommandFlags.PreferReplica);

			// A missing key gives an empty list, not null; null means the read failed.
			return redisStoreValues.ToStringArray().Select(JsonConvert.DeserializeObject<T>).ToList()!;
		}
		catch (Exception ex)
		{
			_logger.Error(FunctionalPart.ENUM, $"GetRedisSetValueAsync: Failed to retrieve value from Redis for key {key}.\nError: {ex.Message}");

			if (connection is null ||
				(ex is not RedisConnectionException && ex is not RedisTimeoutException))
			{
				return null;
			}

			if (RedisConnectionFactory.CanReconnect(connection.ConnectionIndex))
			{
				_logger.Warning(FunctionalPart.ENUM, "GetRedisSetValueAsync: Attempting to reconnect for the following connection: " + JsonConvert.SerializeObject(connection) + ", Redis key: " + JsonConvert.SerializeObject(key));
				await connection.ReconnectAsync();

				return await GetRedisSetValueAsync(key);
			}

			_logger.Error(FunctionalPart.ENUM, "GetRedisSetValueAsync: Too many reconnect attempts have failed. Something wrong with connection: " + JsonConvert.SerializeObject(connection) + ", Redis key: " + JsonConvert.SerializeObject(key));
			return null;
		}
	}

	/// <summary>
	/// Retrieves one random value for a Redis key
	/// </summary>
	/// <param name="key"> The Redis key </param>
	/// <returns> The corresponding value or null. </returns>
	public async Task<T?> GetRedisSetSingleValueAsync(RedisStoreKey key)
	{
		IReconnectableConnectionMultiplexer? connection = null;
		try
		{
			var keyAsString = JsonConvert.SerializeObject(key);

			connection = await _getRedisConnection();
			// SetRandomMemberAsync returns a null RedisValue for a missing or empty key, which
			// maps to a null result.
			var item = await connection.Connection.GetDatabase().SetRandomMemberAsync(keyAsString, CommandFlags.PreferReplica);

			return item.HasValue
				? JsonConvert.DeserializeObject<T>(item!)
				: null;
		}
		catch (Exception ex)
		{
			_logger.Error(FunctionalPart.ENUM, $"GetRedisSetSingleValueAsync: Failed to retrieve value from Redis for key {key}.\nError: {ex.Message}");

			if (connection is null ||
				(ex is not RedisConnectionException && ex is not RedisTimeoutException))
			{
				return null;
			}

			if (RedisConnectionFactory.CanReconnect(connection.ConnectionIndex))
			{
				_logger.Warning(FunctionalPart.ENUM, "GetRedisSetSingleValueAsync: Attempting to reconnect for the following connection: " + JsonConvert.SerializeObject(connection) + ", Redis key: " + JsonConvert.SerializeObject(key));
				await connection.ReconnectAsync();

				return await GetRedisSetSingleValueAsync(key);
			}

			_logger.Error(FunctionalPart.ENUM, "GetRedisSetSingleValueAsync: Too many reconnect attempts have failed. Something wrong with connection: " + JsonConvert.SerializeObject(connection) + ", Redis key: " + JsonConvert.SerializeObject(key));
			return null;
		}
	}

	/// <summary>
	/// Tries to remove a value from a given Redis set.
	/// </summary>
	/// <param name="key"> The Redis key. </param>
	/// <param name="value"> The value to remove. </param>
	/// <returns> Whether the value was found + deleted or not. True if value didn't exist. </returns>
	public async Task<bool> TryRemoveFromSetAsync(RedisStoreKey key, T value)
	{
		IReconnectableConnectionMultiplexer? connection = null;
		try
		{
			var keyAsString = JsonConvert.SerializeObject(key);

			connection = await _getRedisConnection();
			var redisStoreValuesForKey = await connection.Connection.GetDatabase().SetMembersAsync(keyAsString, CommandFlags.PreferReplica);

			// A missing key counts as success, as does a value with no equal member below.
			if (redisStoreValuesForKey.Length == 0)
			{
				return true;
			}

			var redisStoreValue = redisStoreValuesForKey
				.ToStringArray()
				.Select((a, i) => new KeyValuePair<int, T>(i, JsonConvert.DeserializeObject<T>(a)))
				.FirstOrDefault(kvp => kvp.Value.Equals(value));

			// Only the first equal member is removed; further equal members with different JSON
			// stay in the set.
			return redisStoreValue.IsDefault() || await connection.Connection.GetDatabase().SetRemoveAsync(keyAsString, redisStoreValuesForKey[redisStoreValue.Key]);
		}
		catch (Exception ex)
		{
			_logger.Error(FunctionalPart.ENUM, $"TryRemoveFromSetAsync: Failed to remove value {value} from Redis set for key {key}.\nError: {ex.Message}");

			if (connection is null ||
				(ex is not RedisConnectionException && ex is not RedisTimeoutException))
			{
				return false;
			}

			if (RedisConnectionFactory.CanReconnect(connection.ConnectionIndex))
			{
				_logger.Warning(FunctionalPart.ENUM, "TryRemoveFromSetAsync: Attempting to reconnect for the following connection: " + JsonConvert.SerializeObject(connection) + ", Redis key: " + JsonConvert.SerializeObject(key));
				await connection.ReconnectAsync();

				return await TryRemoveFromSetAsync(key, value);
			}

			_logger.Error(FunctionalPart.ENUM, "TryRemoveFromSetAsync: Too many reconnect attempts have failed. Something wrong with connection: " + JsonConvert.SerializeObject(connection) + ", Redis key: " + JsonConvert.SerializeObject(key));
			return false;
		}
	}

	/// <summary>
	/// Checks if Redis holds values for a given key that are not in the provided collection
	/// </summary>
	/// <param name="key"> The Redis key. </param>
	/// <param name="values"> The values </param>
	/// <returns> Whether Redis holds values missing from the provided collection or not. </returns>
	public async Task<bool> HasAdditionalItemsInDbAsync(RedisStoreKey key, ICollection<T> values)
	{
		IReconnectableConnectionMultiplexer? connection = null;
		try
		{
			var keyAsString = JsonConvert.SerializeObject(key);

			connection = await _getRedisConnection();
			var redisStoreValuesForKey = await connection.Connection.GetDatabase().SetMembersAsync(keyAsString, CommandFlags.PreferReplica);

			// A missing or empty set never counts as having extra items; comparison uses the
			// injected comparer, not T.Equals.
			return redisStoreValuesForKey.Length != 0 &&
				redisStoreValuesForKey
				.ToStringArray()
				.Select(JsonConvert.DeserializeObject<T>)
				.ToList()
				.Except(values, _equalityComparerFactoryFunc())
				.Any();
		}
		catch (Exception ex)
		{
			// Builds a semicolon-joined list of the values for the log line, e.g. "a;b;".
			var id = values.Aggregate("", (acc, curr) => $"{acc}{curr};");
			_logger.Error(FunctionalPart.ENUM, $"HasAdditionalItemsInDbAsync: Failed to check if values: [{id}] from Redis set for key {key} are the only ones or not.\nError: {ex.Message}");

			if (connection is null ||
				(ex is not RedisConnectionException && ex is not RedisTimeoutException))
			{
				return false;
			}

			if (RedisConnectionFactory.CanReconnect(connection.ConnectionIndex))
			{
				_logger.Warning(FunctionalPart.ENUM, "HasAdditionalItemsInDbAsync: Attempting to reconnect for the following connection: " + JsonConvert.SerializeObject(connection) + ", Redis key: " + JsonConvert.SerializeObject(key));
				await connection.ReconnectAsync();

				return await HasAdditionalItemsInDbAsync(key, values);
			}

			_logger.Error(FunctionalPart.ENUM, "HasAdditionalItemsInDbAsync: Too many reconnect attempts have failed. Something wrong with connection: " + JsonConvert.SerializeObject(connection) + ", Redis key: " + JsonConvert.SerializeObject(key));
			return false;
		}
	}

	/// <summary>
	/// Removes all items from a RedisSet for a given Redis key.
	/// </summary>
	/// <param name="key"> The Redis key. </param>
	/// <returns> Whether the values were removed or not. </returns>
	public async Task<bool> TryRemoveAll(RedisStoreKey key)
	{
		IReconnectableConnectionMultiplexer? connection = null;
		try
		{
			var keyAsString = JsonConvert.SerializeObject(key);

			connection = await _getRedisConnection();
			// Deletes the whole key; returns false if it did not exist, same as on failure.
			return await connection.Connection.GetDatabase().KeyDeleteAsync(keyAsString);
		}
		catch (Exception ex)
		{
			_logger.Error(FunctionalPart.ENUM, $"TryRemoveAll: Failed to remove all values from Redis set for key {key}.\nError: {ex.Message}");

			if (connection is null ||
				(ex is not RedisConnectionException && ex is not RedisTimeoutException))
			{
				return false;
			}

			if (RedisConnectionFactory.CanReconnect(connection.ConnectionIndex))
			{
				_logger.Warning(FunctionalPart.ENUM, "TryRemoveAll: Attempting to reconnect for the following connection: " + JsonConvert.SerializeObject(connection) + ", Redis key: " + JsonConvert.SerializeObject(key));
				await connection.ReconnectAsync();

				return await TryRemoveAll(key);
			}

			_logger.Error(FunctionalPart.ENUM, "TryRemoveAll: Too many reconnect attempts have failed. Something wrong with connection: " + JsonConvert.SerializeObject(connection) + ", Redis key: " + JsonConvert.SerializeObject(key));
			return false;
		}
	}
}
