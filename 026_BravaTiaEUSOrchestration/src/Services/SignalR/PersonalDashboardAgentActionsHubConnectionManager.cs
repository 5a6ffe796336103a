/*
 * Tracks personal dashboard agent-action SignalR connections on this instance, pairing each
 * connection id with client info once AddNewClientAsync supplies it. In cloud mode it also keeps a
 * Redis set per username and customer under the PersonalDashboardAgentActions key type. Lookups
 * match users case-insensitively and customers exactly, and ignore connections still awaiting
 * info. To reach a user, local connection ids are returned. In cloud mode a
 * PersonalDashboardAgentActionsRedisMessage is also published to the configured channel when Redis
 * indicates the user is, or may also be, connected elsewhere.
 */
using BravaTia.Shared;
using BravaTia.EUS.Orchestration.Dependencies.Redis;
using BravaTia.EUS.Orchestration.Dependencies.SignalR;
using BravaTia.EUS.Orchestration.Models.Redis;
using BravaTia.EUS.Orchestration.Models.SignalR;
using BravaTia.EUS.Orchestration.Services.Redis;
using BravaTia.Shared.DI;
using BravaTia.Shared.Models;
using BravaTia.Shared.Models.Redis;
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
    public class PersonalDashboardAgentActionsHubConnectionManager : IPersonalDashboardAgentActionsHubConnectionManager
    {
        /// <summary>
        /// Keyed by connection id; values remain null from connect until client info is added.
        /// </summary>
        private readonly ConcurrentDictionary<string, PersonalDashboardAgentActionsClientInfo> _connectedClients = new ConcurrentDictionary<string, PersonalDashboardAgentActionsClientInfo>();
        private readonly IConfig _config;
        private readonly IRedisPersonalDashboardAgentActionsDataService _redisDataService;
        private readonly IEUSInstanceIdentifierProvider _instanceIdentifierProvider;
        /// <summary>
        /// Left null outside cloud mode; the publish path throws first in that case, so it is never
        /// invoked there.
        /// </summary>
        private readonly Func<Task<IReconnectableConnectionMultiplexer>> _getRedisConnection;

        public PersonalDashboardAgentActionsHubConnectionManager(
            IConfig config,
            IRedisPersonalDashboardAgentActionsDataService redisDataService,
            IEUSInstanceIdentifierProvider instanceIdentifierProvider
        )
        {
            _config = config;
            _redisDataService = redisDataService;
            _instanceIdentifierProvider = instanceIdentifierProvider;

            if (_config.IsCloudMode)
            {
                _getRedisConnection = RedisConnectionFactory.GetConnection;
            }
        }

        /// <summary>
        /// A repeated id leaves the stored entry untouched and reports false along with the current
        /// count.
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
        /// Disconnect only cleans up state, unlike the log-window manager, which also stops a
        /// stream.
        /// </summary>
        public async Task<bool> OnDisconnectedAsync(string connectionId)
        {
            var result = _connectedClients.TryRemove(connectionId, out var clientInfo);
            // A connection without client info has no Redis member to remove, so only the local
            // result is returned.
            if (_config.IsCloudMode && clientInfo != null)
            {
                var key = new RedisStoreKey(clientInfo.Username, clientInfo.CustomerId, RedisStoreKeyType.PersonalDashboardAgentActions);
                var removedFromRedis = await _redisDataService.TryRemoveFromSetAsync(key, clientInfo);

                return result && removedFromRedis;
            }

            return result;
        }

        public async Task AddNewClientAsync(PersonalDashboardAgentActionsClientInfo clientInfo, string connectionId)
        {
            // Overwrites any placeholder or earlier info stored for this connection id.
            _connectedClients[connectionId] = clientInfo;

            if (_config.IsCloudMode)
            {
                var key = new RedisStoreKey(clientInfo.Username, clientInfo.CustomerId, RedisStoreKeyType.PersonalDashboardAgentActions);
                await _redisDataService.TryAddRedisSetValueAsync(key, clientInfo);
            }
        }

        /// <summary>
        /// Matches a received Redis message's user and customer against this instance's identified
        /// connections.
        /// </summary>
        public bool HasLocalConnection(PersonalDashboardAgentActionsRedisMessage message)
        {
            return this.GetLocalConnectionByUserName(message.Key.Username, message.Key.CustomerId) != null;
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for an unknown id, and returns null for an id
        /// that connected but has no client info yet.
        /// </summary>
        public PersonalDashboardAgentActionsClientInfo GetLocalConnectedClientInfo(string connectionId)
        {
            return _connectedClients[connectionId];
        }

        public async Task<HubConnectionCheckResult> GetConnectionsByUsernameAndPassMessageToRemoteClientsIfAny<T>(PersonalDashboardAgentActionsHubGetConnectionOptions<T> options)
        {
            var connectionIds = this.GetLocalConnectionsByUserName(options.Username, options.CustomerId);
            // Without cloud mode, the local list is the whole answer; an empty one throws only
            // when requested.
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

            // Collects the client infos behind the local ids so Redis can report whether the
            // user's set holds members beyond them.
            var clientsInfoList = _connectedClients
                .Where(kvp => connectionIds.Contains(kvp.Key))
                .Select(kvp => kvp.Value)
                .ToList();

            var key = new RedisStoreKey(options.Username, options.CustomerId, RedisStoreKeyType.PersonalDashboardAgentActions);
            // Publishing needs both the hosted service's static flag and extra Redis members; a
            // false flag avoids the Redis call.
            var shouldPublishMessage = RedisSubscriptionHostedService.ShouldPublishMessageToRedisPersonalDashboardAgentActionsSubscriptions();

            if (shouldPublishMessage)
            {
                shouldPublishMessage = await _redisDataService.HasAdditionalItemsInDbAsync(key, clientsInfoList);
            }

            if (shouldPublishMessage)
            {
                return await this.PublishRedisMessageToSubscribers(options, connectionIds);
            }

            return new HubConnectionCheckResult(connectionIds);
        }

        /// <summary>
        /// First match or null; for example user BOB matches bob, but customer X1 does not match
        /// x1.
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
        /// Returns all matching ids as a list, empty when none match.
        /// </summary>
        private List<string> GetLocalConnectionsByUserName(string userName, string customerId)
        {
            return _connectedClients
                .Where(a => a.Value != null && a.Value.Username.Equals(userName, StringComparison.InvariantCultureIgnoreCase) && a.Value?.CustomerId == customerId)
                .Select(a => a.Key)
                .ToList();
        }

        /// <summary>
        /// connectionIds is null when no local connections exist.
        /// </summary>
        private async Task<HubConnectionCheckResult> PublishRedisMessageToSubscribers<T>(PersonalDashboardAgentActionsHubGetConnectionOptions<T> options, ICollection<string> connectionIds = null)
        {
            if (!_config.IsCloudMode)
            {
                throw new Exception(options.NoConnectionExceptionMessage);
            }

            var key = new RedisStoreKey(options.Username, options.CustomerId, RedisStoreKeyType.PersonalDashboardAgentActions);
            var hasValue = await _redisDataService.HasKeyAsync(key);
            // Without the Redis key no instance has this user registered, so the call throws on
            // request or returns without publishing.
            if (!hasValue)
            {
                if (options.ShouldThrowException)
                {
                    throw new Exception(options.NoConnectionExceptionMessage);
                }

                return new HubConnectionCheckResult(connectionIds);
            }

            // The JSON message includes this instance's identifier, and the result's second
            // argument marks that a publish happened.
            var publishMessage = new PersonalDashboardAgentActionsRedisMessage(options.MessageType, key, options.Data, _instanceIdentifierProvider.GetInstanceIdentifier());
            var redisConnection = await _getRedisConnection();
            await redisConnection.Connection.GetSubscriber().PublishAsync(_config.Redis.PersonalDashboardAgentActionsChannel.Channel, JsonConvert.SerializeObject(publishMessage));

            return new HubConnectionCheckResult(connectionIds, true);
        }
    }
}
