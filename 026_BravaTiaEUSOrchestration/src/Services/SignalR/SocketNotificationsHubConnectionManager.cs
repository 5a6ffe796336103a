using Newtonsoft.Json;
using BravaTia.EUS.Orchestration.Dependencies.Redis;
using BravaTia.EUS.Orchestration.Dependencies.SignalR;
using BravaTia.EUS.Orchestration.Models.Redis;
using BravaTia.EUS.Orchestration.Models.SignalR;
using BravaTia.EUS.Orchestration.Services.Redis;
using BravaTia.Shared.DI;
using BravaTia.Shared.Models.Notifications;
using BravaTia.Shared.Models.Redis;
using StackExchange.Redis;
using StackExchange.Redis.MultiplexerPool;
using System.Collections.Concurrent;

namespace BravaTia.EUS.Orchestration.Services.SignalR;

/// <summary>
/// Manages SignalR connections for Web Extension notifications (push/toast) via WebSockets.
/// - Local per-instance in-memory dictionary of active connections
/// - In distributed/cloud mode, stores (username, customerId) in Redis
/// - Publishes Redis messages on the configured socket-notifications channel so remote EUS instances
///   can check whether the target user is connected to their node.
/// </summary>
public class SocketNotificationsHubConnectionManager : ISocketNotificationsHubConnectionManager
{
    private readonly IConfig _config;
    private readonly IRedisSocketNotificationDataService _redisSocketNotificationDataService;
    private readonly IEUSInstanceIdentifierProvider _instanceIdentifierProvider;

    private readonly Func<Task<IReconnectableConnectionMultiplexer>> _getRedisConnection;

    /// <summary>
    /// Keyed by connectionId; a null value marks a connection whose user details have not been sent
    /// yet, and every lookup by user skips those entries.
    /// </summary>
    private readonly ConcurrentDictionary<string /*connectionId*/, SocketNotificationClientInfo> _connectedUsers = new();

    #region Constructors...

    public SocketNotificationsHubConnectionManager(IConfig config, IRedisSocketNotificationDataService redisSocketNotificationDataService, IEUSInstanceIdentifierProvider instanceIdentifierProvider)
    {
        _config = config;
        _redisSocketNotificationDataService = redisSocketNotificationDataService;
        _instanceIdentifierProvider = instanceIdentifierProvider;

        // Outside cloud mode the connection getter stays null, so every Redis path below must stay
        // behind an IsCloudMode check.
        if (_config.IsCloudMode)
        {
            _getRedisConnection = RedisConnectionFactory.GetConnection;
        }
    }

    #endregion

    #region Local connections storage

    /// <summary>
    /// Registers a new connection as a placeholder payload (username/customerId unknown yet).
    /// The <see cref="AddNewClientAsync"/> method fills in the details once the client sends them.
    /// </summary>
    /// <returns>A <see cref="HubConnectionOverview"/> containing the total connection count and whether the connection was newly registered.</returns>
    public HubConnectionOverview OnConnectedAsync(string connectionId)
    {
        // A null placeholder lets GetAllLocalConnectionsWithoutUserDetails find connections that
        // never identified themselves; a repeated connectionId leaves the existing entry and
        // reports false.
        var addSucceeded = _connectedUsers.TryAdd(connectionId, null);

        return new HubConnectionOverview(_connectedUsers.Count, addSucceeded);
    }

    /// <summary>
    /// Removes a connection from the local dictionary and (in cloud mode) removes the (username, customerId)
    /// pair from Redis.
    /// </summary>
    /// <returns><c>true</c> if the connection existed locally (and, in cloud mode, was removed from Redis); <c>false</c> otherwise.</returns>
    public async Task<bool> OnDisconnectedAsync(string connectionId)
    {
        // 1) Remove from the local connections dictionary
        var result = _connectedUsers.TryRemove(connectionId, out var removedClientInfo);

        // 2) If in cloud mode, remove this (username, customerId) pair from the Redis Set
        if (_config.IsCloudMode && removedClientInfo is not null)
        {
            // The Redis set is keyed by user and customer, not by connection, so TryRemoveAll
            // clears the pair even if that user has another open connection elsewhere.
            var redisKey = new RedisStoreKey(removedClientInfo.Username, removedClientInfo.CustomerId, RedisStoreKeyType.SocketNotifications);
            var redisRemovalSucceeded = await _redisSocketNotificationDataService.TryRemoveAll(redisKey);

            // Reports success only when both the local and the Redis removal succeeded.
            return result && redisRemovalSucceeded;
        }

        return result;
    }

    #endregion

    #region Key existence checks / removal of existing clients

    /// <summary>
    /// Returns whether the specified user currently has at least one socket notification connection,
    /// either locally on this instance or (cloud mode) registered in Redis by any instance.
    /// </summary>
    public async Task<HubConnectionCheckResult> HasConnectionAsync(string username, string customerId)
    {
        #region #_01. Check local connections...

        // 1) First of all, check if the connection exists locally
        var connection = GetLocalConnectionByUserName(username, customerId);
        // A local hit returns before Redis is queried, so the Redis flag is false here even if
        // other nodes also hold this user.
        if (connection is not null)
        {
            return new HubConnectionCheckResult([connection], false);
        }

        #endregion

        #region #_02. Check remote connections...

        if (_config.IsCloudMode)
        {
            // 2) If the connection doesn't exist locally, check if it exists in Redis..
            var redisCheckKey = new RedisStoreKey(username, customerId, RedisStoreKeyType.SocketNotifications);
            var redisHasKey = await _redisSocketNotificationDataService.HasKeyAsync(redisCheckKey);

            // Only presence in Redis is known here, not which node holds the connection, so no
            // connection id is returned.
            return new HubConnectionCheckResult(null, redisHasKey);
        }

        #endregion

        return new HubConnectionCheckResult(null, false);
    }

    /// <summary>
    /// Checks if the sent client data already has a connection and if so, removes it from the local connections.
    /// If it is not available locally and the application is configured in the cloud, then it will also delete it from the Redis.
    /// </summary>
    /// <returns><c>true</c> if the connection was removed locally or from Redis; <c>false</c> otherwise.</returns>
    public async Task<bool> TryRemoveExistingClientAndPublishToRedisIfNeededAsync(string username, string customerId)
    {
        #region #_01. Remove the connection from local storage if it exists...

        var connection = GetLocalConnectionByUserName(username, customerId);
        var hasConnection = connection is not null;

        if (!_config.IsCloudMode)
        {
            // The connection does not exist locally and the application 
            // is not set up as cloud, which means it doesn't look for a connection in Redis
            if (!hasConnection)
            {
                return false;
            }

            // Without cloud mode only the first matching local connection is removed; further
            // connections for the same user stay.
            return _connectedUsers.TryRemove(connection!, out _);
        }

        bool removed = false, redisRemovalResult = false;

        if (hasConnection)
        {
            removed = _connectedUsers.TryRemove(connection!, out _);
        }

        #endregion

        #region #_02. Remove the connection from the Redis...

        var redisStoreKey = new RedisStoreKey(username, customerId, RedisStoreKeyType.SocketNotifications);
        var existsInRedis = await _redisSocketNotificationDataService.HasKeyAsync(redisStoreKey);
        // Redis is cleared and other nodes are told only when the user is absent locally; if a
        // local connection was just removed, its Redis entry is kept.
        if (existsInRedis && !hasConnection)
        {
            redisRemovalResult = await _redisSocketNotificationDataService.TryRemoveAll(redisStoreKey);

            // Publish a Redis message to inform the other EUS servers that a connection exists, and they need to be removed accordingly
            var hubOptions = new SocketNotificationsHubGetConnectionOptions(SocketNotificationRedisMessageType.Remove, null, username, customerId);
            // The Remove message carries no data; receiving nodes match it on the username and
            // customerId in its key.
            await PublishRedisMessage(hubOptions, false);
        }

        #endregion

        // True if either store dropped something, so false means the user was found nowhere.
        return removed || redisRemovalResult;
    }

    #endregion

    #region Add new client in connections dictionary

    /// <summary>
    /// Registers the client identity (username + customerId) against an already open connectionId.
    /// - Local: Update the local dictionary by attaching (username, customerId)
    /// - Cloud: Save to the Redis Set
    /// </summary>
    public async Task AddNewClientAsync(SocketNotificationClientInfo clientInfo, string connectionId)
    {
        // 1) Update the local dictionary by attaching the client info to the existing connectionId entry
        _connectedUsers[connectionId] = clientInfo;

        // 2) If in cloud mode, add the (username, customerId) to the Redis Set
        if (_config.IsCloudMode)
        {
            var redisKey = new RedisStoreKey(clientInfo.Username, clientInfo.CustomerId, RedisStoreKeyType.SocketNotifications);
            await _redisSocketNotificationDataService.TryAddRedisSetValueAsync(redisKey, clientInfo);
        }
    }

    #endregion

    #region Getters

    public IList<string> GetAllLocalConnectionsWithoutUserDetails()
    {
        return _connectedUsers
                .Where(c => c.Value == null)
                .Select(c => c.Key)
                .ToList();
    }

    public bool HasLocalConnection(SocketNotificationRedisMessage message)
    {
        // Username is matched ignoring case, while the customer id must match exactly.
        return GetLocalConnectionByUserName(message.Key.Username, message.Key.CustomerId!) is not null;
    }

    public bool TryRemoveLocalClient(string username, string customerId)
    {
        var connection = GetLocalConnectionByUserName(username, customerId);
        if (connection is not null)
        {
            return _connectedUsers.TryRemove(connection, out _);
        }

        return false;
    }

    /// <summary>
    /// Returns whether the specified user currently has a local connection. If the application is set up as cloud,
    /// then, in the end, publishes a related Redis message.
    /// </summary>
    /// <returns>A <see cref="HubConnectionCheckResult"/> indicating local and/or remote Redis presence.</returns>
    public async Task<HubConnectionCheckResult> GetConnectionByUserDetailsAndPassMessageToRemoteClientsIfAnyAsync(SocketNotificationsHubGetConnectionOptions options)
    {
        // 1) Check locally and in Redis (if in cloud mode)
        var connectionCheckResult = await HasConnectionAsync(options.Username, options.CustomerId!);

        // 2) If not in cloud mode, return local result
        if (!_config.IsCloudMode)
        {
            return connectionCheckResult;
        }

        // 3) If in cloud mode and the connection exists locally, return it
        if (connectionCheckResult.HasConnectionOnThisEusInstance)
        {
            return connectionCheckResult;
        }

        // 4) Otherwise, if the connection exists remotely, publish a Redis message to inform the other EUS nodes
        if (connectionCheckResult.ConnectionExistsInRedis)
        {
            // The message is published only when another node may hold the connection; it goes to
            // every instance, and each one checks its own connections.
            await PublishRedisMessage(options, false);
        }

        return connectionCheckResult;
    }

    #endregion

    #region Redis utilities

    /// <summary>
    /// With checkValueInRedis set, an extra Redis lookup is done so nothing is published for a user
    /// no node has registered.
    /// </summary>
    private async Task PublishRedisMessage(SocketNotificationsHubGetConnectionOptions options, bool checkValueInRedis = false)
    {
        if (!_config.IsCloudMode)
        {
            return;
        }

        if (checkValueInRedis)
        {
            var redisStoreKey = new RedisStoreKey(options.Username, options.CustomerId, RedisStoreKeyType.SocketNotifications);
            if (!await _redisSocketNotificationDataService.HasKeyAsync(redisStoreKey))
            {
                return;
            }
        }

        // Publish a Redis message to notify all EUS instances
        var message = new SocketNotificationRedisMessage(options.MessageType, options.Data, new RedisStoreKey(options.Username, options.CustomerId, RedisStoreKeyType.SocketNotifications), _instanceIdentifierProvider.GetInstanceIdentifier());
        var redis = await _getRedisConnection();
        await redis.Connection.GetSubscriber().PublishAsync((RedisChannel)_config.Redis.SocketNotificationsChannel.Channel, JsonConvert.SerializeObject(message));
    }

    #endregion

    #region Private methods

    private string? GetLocalConnectionByUserName(string userName, string customerId)
    {
        // This scans the whole dictionary, so each lookup costs time in proportion to the number
        // of local connections; with several matches the first one found wins.
        return _connectedUsers
                .Where(c => c.Value is not null)
                .Where(c => c.Value.Username.Equals(userName, StringComparison.InvariantCultureIgnoreCase) && c.Value.CustomerId == customerId)
                .Select(c => c.Key)
                .FirstOrDefault();
    }

    #endregion
}
