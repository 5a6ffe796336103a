/*
 * Keeps a per-instance registry of log-window SignalR connections and, in cloud mode, mirrors each
 * identified client into a Redis set keyed by username, customer and the LogWindow key type.
 * OnConnectedAsync first registers a connection with no client info, and AddNewClientAsync later
 * ties it to a user by storing its LogWindowClientInfo; lookups skip entries that still have no
 * info. When a caller needs a user's connections, the local ones are returned directly. In cloud
 * mode, a serialized LogWindowRedisMessage is also published on the configured log-window channel
 * whenever Redis shows the user may be connected elsewhere. On disconnect, the user's log
 * streaming is stopped through a scoped IAgentsHubMethods and the Redis entry is removed.
 */
using BravaTia.Shared;
using BravaTia.EUS.Orchestration.Dependencies.Redis;
using BravaTia.EUS.Orchestration.Dependencies.SignalR;
using BravaTia.EUS.Orchestration.Models.Redis;
using BravaTia.EUS.Orchestration.Models.SignalR;
using BravaTia.EUS.Orchestration.Services.Redis;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Models;
using BravaTia.Shared.Models.Redis;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using StackExchange.Redis;
using StackExchange.Redis.MultiplexerPool;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BravaTia.EUS.Orchestration.Services.SignalR
{
    public class LogWindowHubConnectionManager : ILogWindowHubConnectionManager
    {
        /// <summary>
        /// Maps connection id to client info; the value is null between OnConnectedAsync and
        /// AddNewClientAsync, so every lookup filters out null values.
        /// </summary>
        private readonly ConcurrentDictionary<string, LogWindowClientInfo> _connectedClients = new ConcurrentDictionary<string, LogWindowClientInfo>();
        private readonly IConfig _config;
        private readonly IRedisLogWindowDataService _redisLogWindowDataService;
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly ILogger _logger;
        private readonly IEUSInstanceIdentifierProvider _instanceIdentifierProvider;
        /// <summary>
        /// Assigned only in cloud mode and null otherwise; PublishRedisMessageToSubscribers throws
        /// before calling it when cloud mode is off.
        /// </summary>
        private readonly Func<Task<IReconnectableConnectionMultiplexer>> _getRedisConnection;

        public LogWindowHubConnectionManager(IConfig config, IRedisLogWindowDataService redisLogWindowDataService, IServiceScopeFactory serviceScopeFactory, ILogger logger, IEUSInstanceIdentifierProvider instanceIdentifierProvider)
        {
            _config = config;
            _redisLogWindowDataService = redisLogWindowDataService;
            _serviceScopeFactory = serviceScopeFactory;
            _logger = logger;
            _instanceIdentifierProvider = instanceIdentifierProvider;

            if (_config.IsCloudMode)
            {
                _getRedisConnection = RedisConnectionFactory.GetConnection;
            }
        }

        /// <summary>
        /// Registers the id with a null placeholder; the flag is false when the id is already
        /// present, which keeps the existing entry, and the count is read after the attempt.
        /// </summary>
        public HubConnectionOverview OnConnectedAsync(string connectionId)
        {
            if (_connectedClients.TryAdd(connectionId, null))
            {
                return new HubConnectionOverview(_connectedClients.Count, true);
            }

            return new HubConnectionOverview(_connectedClients.Count, false);
        }

        /// <summary>
        /// Returns whether the id was in the local registry. In cloud mode with client info, the
        /// Redis removal must also succeed; a connection that never received client info skips both
        /// log stopping and Redis.
        /// </summary>
        public async Task<bool> OnDisconnectedAsync(string connectionId)
        {
            var result = _connectedClients.TryRemove(connectionId, out var clientInfo);

            if (clientInfo != null)
            {
                // IAgentsHubMethods is resolved from a scope created and disposed around the call;
                // if it cannot be resolved, a warning is logged and disconnection still proceeds.
                using (var serviceScope = this._serviceScopeFactory.CreateScope())
                {
                    var hubMethods = serviceScope.ServiceProvider.GetService<IAgentsHubMethods>();
                    if (hubMethods != null)
                    {
                        await hubMethods.StopSendingLogs(clientInfo.Username);
                    }
                    else
                    {
                        _logger.Warning(FunctionalPart.LogWindow, $"{nameof(LogWindowHubConnectionManager)}.{nameof(OnDisconnectedAsync)}: Couldn't create {nameof(IAgentsHubMethods)} instance.");
                    }
                }
            }

            if (_config.IsCloudMode && clientInfo != null)
            {
                var key = new RedisStoreKey(clientInfo.Username, clientInfo.CustomerId, RedisStoreKeyType.LogWindow);
                var removedFromRedis = await _redisLogWindowDataService.TryRemoveFromSetAsync(key, clientInfo);

                // Example: local removal true but Redis removal false yields false.
                return result && removedFromRedis;
            }

            return result;
        }

        public async Task AddNewClientAsync(LogWindowClientInfo clientInfo, string connectionId)
        {
            // The indexer replaces the null placeholder, or adds the id if OnConnectedAsync never
            // ran for it; the Redis add's outcome is not returned.
            _connectedClients[connectionId] = clientInfo;

            if (_config.IsCloudMode)
            {
                var key = new RedisStoreKey(clientInfo.Username, clientInfo.CustomerId, RedisStoreKeyType.LogWindow);
                await _redisLogWindowDataService.TryAddRedisSetValueAsync(key, clientInfo);
            }
        }

        /// <summary>
        /// Checks this instance first, then in cloud mode whether the user's Redis key exists,
        /// which covers connections held by other instances; outside cloud mode only local
        /// connections count.
        /// </summary>
        public async Task<bool> HasConnectionAsync(string username, string customerId)
        {
            if (this.GetLocalConnectionByUserName(username, customerId) != null)
            {
                return true;
            }

            if (_config.IsCloudMode)
            {
                var key = new RedisStoreKey(username, customerId, RedisStoreKeyType.LogWindow);
                return await _redisLogWindowDataService.HasKeyAsync(key);
            }

            return false;
        }

        /// <summary>
        /// Tells whether this instance holds a connection for the user and customer named in a
        /// Redis message's key.
        /// </summary>
        public bool HasLocalConnection(LogWindowRedisMessage message)
        {
            return this.GetLocalConnectionByUserName(message.Key.Username, message.Key.CustomerId) != null;
        }

        /// <summary>
        /// Example in cloud mode: with local ids a and b, their two client infos are compared
        /// against the user's Redis set. If the set holds further items, the message is published
        /// and the result carries a, b and the published flag; otherwise it carries only a and b.
        /// </summary>
        public async Task<HubConnectionCheckResult> GetConnectionsByUsernameAndPassMessageToRemoteClientsIfAny<T>(LogWindowHubGetConnectionOptions<T> options)
        {
            var connectionIds = this.GetLocalConnectionsByUserName(options.Username, options.CustomerId);

            // Outside cloud mode nothing is published; an empty list throws only when the options
            // request it.
            if (!_config.IsCloudMode)
            {
                if (connectionIds.IsNullOrEmpty() && options.ShouldThrowException)
                {
                    throw new Exception(options.NoConnectionExceptionMessage);
                }

                return new HubConnectionCheckResult(connectionIds);
            }

            // No local connections? Publish message to subscribers that may have the connection
            if (connectionIds.IsNullOrEmpty())
            {
                return await this.PublishRedisMessageToSubscribers(options);
            }

            var clientsInfoList = _connectedClients
                .Where(kvp => connectionIds.Contains(kvp.Key))
                .Select(kvp => kvp.Value)
                .ToList();

            var key = new RedisStoreKey(options.Username, options.CustomerId, RedisStoreKeyType.LogWindow);
            // The hosted service's static check runs first, so a false answer skips the Redis
            // query.
            var shouldPublishMessage = RedisSubscriptionHostedService.ShouldPublishMessageToRedisLogWindowSubscriptions();

            if (shouldPublishMessage)
            {
                shouldPublishMessage = await _redisLogWindowDataService.HasAdditionalItemsInDbAsync(key, clientsInfoList);
            }

            if (shouldPublishMessage)
            {
                return await this.PublishRedisMessageToSubscribers(options, connectionIds);
            }

            return new HubConnectionCheckResult(connectionIds);
        }

        /// <summary>
        /// Returns the first matching id or null; the username ignores case, so Alice matches
        /// alice, while the customer id must match exactly.
        /// </summary>
        private string GetLocalConnectionByUserName(string userName, string customerId)
        {
            return _connectedClients
                .Where(c => c.Value != null)
                .Where(c => c.Value.Username.Equals(userName, StringComparison.InvariantCultureIgnoreCase) && c.Value.CustomerId == customerId)
                .Select(c => c.Key)
                .FirstOrDefault();
        }

        /// <summary>
        /// connectionIds stays null when called without local connections, so the result then
        /// carries null ids.
        /// </summary>
        private async Task<HubConnectionCheckResult> PublishRedisMessageToSubscribers<T>(LogWindowHubGetConnectionOptions<T> options, ICollection<string> connectionIds = null)
        {
            if (!_config.IsCloudMode)
            {
                throw new Exception(options.NoConnectionExceptionMessage);
            }

            var key = new RedisStoreKey(options.Username, options.CustomerId, RedisStoreKeyType.LogWindow);
            var hasValue = await _redisLogWindowDataService.HasKeyAsync(key);
            // A missing Redis key means no instance registered this user: throw if requested,
            // otherwise return unpublished.
            if (!hasValue)
            {
                if (options.ShouldThrowException)
                {
                    throw new Exception(options.NoConnectionExceptionMessage);
                }

                return new HubConnectionCheckResult(connectionIds);
            }

            // The message carries this instance's identifier with the type, key and data, and is
            // published as JSON; a connection is fetched from the factory on each publish.
            var publishMessage = new LogWindowRedisMessage(options.MessageType, key, options.Data, _instanceIdentifierProvider.GetInstanceIdentifier());
            var redisConnection = await _getRedisConnection();
            await redisConnection.Connection.GetSubscriber().PublishAsync(_config.Redis.LogWindowChannel.Channel, JsonConvert.SerializeObject(publishMessage));

            return new HubConnectionCheckResult(connectionIds, true);
        }

        /// <summary>
        /// Same filter as GetLocalConnectionByUserName but collects every match; it yields an empty
        /// list, never null, when nothing matches.
        /// </summary>
        private List<string> GetLocalConnectionsByUserName(string userName, string customerId)
        {
            return _connectedClients
                .Where(a => a.Value != null && a.Value.Username.Equals(userName, StringComparison.InvariantCultureIgnoreCase) && a.Value?.CustomerId == customerId)
                .Select(a => a.Key)
                .ToList();
        }
    }
}
