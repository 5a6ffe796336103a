using System.Collections.Concurrent;
using BravaTia.EUS.Orchestration.Dependencies.Redis;
using BravaTia.EUS.Orchestration.Dependencies.SignalR;
using BravaTia.EUS.Orchestration.Models.Redis;
using BravaTia.EUS.Orchestration.Models.SignalR;
using BravaTia.EUS.Orchestration.Services.Redis;
using Newtonsoft.Json;
using BravaTia.Shared;
using BravaTia.Shared.DI;
using BravaTia.Shared.Models;
using BravaTia.Shared.Models.Redis;
using StackExchange.Redis;
using StackExchange.Redis.MultiplexerPool;

namespace BravaTia.EUS.Orchestration.Services.SignalR;

public class AgentsHubConnectionManager : IAgentsHubConnectionManager
{
    private readonly IRedisAgentDataService _redisAgentDataService;
    private readonly IConfig _config;
    private readonly IEUSInstanceIdentifierProvider _instanceIdentifierProvider;
    private readonly ConcurrentDictionary<string, AgentInfo> _connectedAgents = new();
    private readonly Func<Task<IReconnectableConnectionMultiplexer>>? _getRedisConnection;

    public AgentsHubConnectionManager(IRedisAgentDataService redisAgentDataService, IConfig config,
        IEUSInstanceIdentifierProvider instanceIdentifierProvider)
    {
        _redisAgentDataService = redisAgentDataService;
        _config = config;
        _instanceIdentifierProvider = instanceIdentifierProvider;

        if (_config.IsCloudMode)
        {
            _getRedisConnection = RedisConnectionFactory.GetConnection;
        }
    }
    
    public HubConnectionOverview OnConnectedAsync(string connectionId)
    {
        // The slot is reserved with a null value until UpdateConnectedClientInfo fills it, so
        // every lookup below must skip null values. If the ID is already present, the existing
        // entry is kept and success is false.
        var success = _connectedAgents.TryAdd(connectionId, null);

        return new HubConnectionOverview(_connectedAgents.Count, success);
    }

    public async Task OnDisconnectedAsync(string connectionId)
    {
        //0. Remove SignalR connection from local concurrent dictionary
        _connectedAgents.TryRemove(connectionId, out var agentInfo);

        //1. If this server is not configured to work in cloud mode (Redis), assume either this server does not have clients
        // in disaster recovery mode OR it does, but nobody from a cloud server has previously made a request
        if (_config.IsCloudMode && agentInfo != null)
        {
            //2. This server works in cloud mode, so we need to remove the current client info from the Redis set if it exists
            var key = new RedisStoreKey(agentInfo.UserName, agentInfo.CustomerId, RedisStoreKeyType.Agent);

            // The cache entry is keyed by user and customer only, so removing this agent leaves
            // the entries of the same user's other hosts in place.
            await _redisAgentDataService.TryRemoveFromSetAsync(key, agentInfo);
        }
    }

    public AgentInfo GetLocalConnectedClientInfo(string connectionId)
    {
        return _connectedAgents[connectionId];
    }

    public int GetLocalClientsCountForUser(string username, string customerId)
    {
        return GetLocalConnectionsByUserName(username, customerId).Count;
    }

    public int GetTotalLocalClientsCount()
    {
        return _connectedAgents.Count;
    }

    /// <summary>
    /// In cloud mode the shared cache is written before the local dictionary, so if that write
    /// throws, the local entry keeps its old value (or null) and the connection is not yet matched
    /// by the lookups.
    /// </summary>
    public async Task UpdateConnectedClientInfo(string connectionId, AgentInfo updatedInfo)
    {
        //0. If this server is not configured to work in cloud mode (Redis), assume either this server does not have clients
        // in disaster recovery mode OR it does, but nobody from a cloud server has previously made a request
        if (_config.IsCloudMode)
        {
            //1. This server works in cloud mode, so we need to add the client connection to the Redis subscription
            var key = new RedisStoreKey(updatedInfo.UserName, updatedInfo.CustomerId, RedisStoreKeyType.Agent);
            
            await _redisAgentDataService.TryAddRedisSetValueAsync(key, updatedInfo);
        }

        _connectedAgents[connectionId] = updatedInfo;
    }

    public async Task UpdateAgentMinimumLogLevel(string username, string customerId, string hostName, string minimumLogEventLevel)
    {
        //1. Find all connections on local that match the passed username and customer id (there will be more than 1 if we
        // have multiple pc's)
        foreach (var agent in _connectedAgents
                                  .Where(a => a.Value != null && a.Value.UserName.Equals(username, StringComparison.InvariantCultureIgnoreCase) &&
                                              a.Value?.CustomerId == customerId &&
                                              a.Value?.HostName == hostName)
                                  .Select(a => a.Value))
        {
            agent!.MinimumLogEventLevel = minimumLogEventLevel;
        }
        
        //2. If this server is not configured to work in cloud mode (Redis), assume either this server does not have clients
        // in disaster recovery mode OR it does, but nobody from a cloud server has previously made a request
        if (_config.IsCloudMode)
        {
            //3. This server works in cloud mode, so we need to update the matching agents stored in Redis
            var key = new RedisStoreKey(username, customerId, RedisStoreKeyType.Agent);

            // The shared set holds agents of this user on every server, so the log level is
            // updated for the given host wherever that agent is connected, not only on this
            // server.
            var agents = (await _redisAgentDataService
                         .GetRedisSetValueAsync(key))
                         .Where(agent => agent.HostName == hostName);
            
            foreach (var agent in agents)
            {
                agent.MinimumLogEventLevel = minimumLogEventLevel;
                // Each changed agent is written back one at a time; with no agent for the host in
                // the set, nothing is written.
                await _redisAgentDataService.TryAddRedisSetValueAsync(key, agent);
            }
        }
    }
    
    /// <summary>
    /// Local connections win over the shared cache; with no local match and cloud mode off, the
    /// result is null rather than an exception.
    /// </summary>
    public async Task<AgentInfo?> GetFirstClientInfoForUserAsync(string username, string customerId)
    {
        //0. Find all clients by connection IDs that match the provided username and client id
        var connectionIds = GetLocalConnectionsByUserName(username, customerId);

        //1. If any were found, return the first client info
        if (!connectionIds.IsNullOrEmpty())
        {
            //NOTE: Normally, this code would not be reached. However, if this server is not cloud (redis) based, then it 
            // would be possible to reach this code if a client attempts to download a log from a catalog on an instance that is
            // in disaster recovery mode
            return _connectedAgents[connectionIds.First()];
        }

        //2. If no clients were found on this server, but this server is configured to work in cloud mode, then we can
        // check the Redis cache to find all clients whose primary host (cloud server) is the current server (these clients
        // currently in disaster recovery mode), find the specified client by username and client ID, and return the client info if found
        if (_config.IsCloudMode)
        {
            return await _redisAgentDataService.GetRedisSetSingleValueAsync(
                new RedisStoreKey(username, customerId, RedisStoreKeyType.Agent));
        }
        
        //3. By this point, there were no clients connected to this server whose provided username, and client id match
        // the request, and this server was not configured to work in cloud mode. Therefore, return null
        // to designate that either the provided credentials were invalid, or the target client is not
        // currently connected to this cloud server
        return null;
    }
    
    /// <summary>
    /// In cloud mode only the shared cache is read and local entries are not consulted. Either path
    /// throws when no agent matches, so callers must handle the exception and not a null result.
    /// </summary>
    public async Task<string?> GetAgentMinimumLogLevel(string username, string customerId, string hostName)
    {
        if (_config.IsCloudMode)
        {
            var agent = (await _redisAgentDataService
                                .GetRedisSetValueAsync(
                                    new RedisStoreKey(username, customerId, 
                                        RedisStoreKeyType.Agent)))
                                        .FirstOrDefault(agent => agent.HostName == hostName);

            if (agent == null)
            {
                throw new Exception($"Agent of user {username} of client {customerId} " +
                                    $"with host name {hostName} was not found");
            }
            
            return agent.MinimumLogEventLevel;
        }

        var localAgent = _connectedAgents
                   .Where(a => a.Value != null && a.Value.UserName.Equals(username, StringComparison.InvariantCultureIgnoreCase) &&
                               a.Value?.CustomerId == customerId &&
                              a.Value?.HostName == hostName)
                   .Select(a => a.Value).FirstOrDefault();

        if (localAgent == null)
        {
            throw new Exception($"Agent of user {username} of client {customerId} " +
                                $"with host name {hostName} was not found");
        }
        
        return localAgent.MinimumLogEventLevel;
    }
    
    /// <summary>
    /// Returns local connection IDs and, when agents of this user may also be connected to other
    /// servers, publishes the message so those servers deliver it too. Outside cloud mode no
    /// message is ever published.
    /// </summary>
    public async Task<HubConnectionCheckResult> GetConnectionsByUsernameAndPassMessageToRemoteClientsIfAny<T>(HubGetConnectionOptions<T> options)
    {
        //2. Find all clients by connection IDs that match the provided username and client id
        var connectionIds = GetLocalConnectionsByUserName(options.Username, options.CustomerId);

        //3. If this client has multiple PC's, the connectionIds may have more than 1 ID. Therefore, cross reference
        // the normal clients in redis with the found client connections (if any)
        if (!_config.IsCloudMode)
        {
            //4. If no local connections were found and the calling code requested an exception if no local connections exist, throw (this can 
            // occur if an incorrect username is provided, or the client has not yet connected to this server)
            if (connectionIds.IsNullOrEmpty() && options.ShouldThrowException)
            {
                throw new Exception(options.NoConnectionExceptionMessage);
            }

            return new HubConnectionCheckResult(connectionIds);
        }
        
        //5. If this server is working in cloud mode, check to see if there are any Redis subscription on this server
        if (connectionIds.IsNullOrEmpty())
        {
            // With no local connection in cloud mode the message goes straight to the other
            // servers, and the null-result and exception rules are those of
            // PublishRedisMessageToSubscribers.
            return await PublishRedisMessageToSubscribers(options);
        }
        
        //6. Get the set of agent information for all connected agents on this server
        var allConnectedAgentsLocally = _connectedAgents
                                                           .Where(kvp => connectionIds.Contains(kvp.Key))
                                                           .Select(kvp => kvp.Value)
                                                           .ToList();

        var key = new RedisStoreKey(options.Username, options.CustomerId, RedisStoreKeyType.Agent);
        
        //7. If message should be published to Redis agent subscriptions, check if the DB has any additional subscriptions (this is only true if
        // this server does not initially contain an SE agent subscription)
        var hasAdditionalSubscriptionItemsInDatabase = RedisSubscriptionHostedService.ShouldPublishMessageToRedisAgentSubscriptions();

        // The cache is queried only when the hosted service reports that publishing is enabled;
        // otherwise local connections alone are returned, even if other servers hold agents of
        // this user.
        if (hasAdditionalSubscriptionItemsInDatabase)
        {
            hasAdditionalSubscriptionItemsInDatabase = await _redisAgentDataService.HasAdditionalItemsInDbAsync(key, allConnectedAgentsLocally);
        }

        if (hasAdditionalSubscriptionItemsInDatabase)
        {
            // Local IDs are passed along so that the caller still sends to local connections while
            // the publish reaches the remote ones.
            return await PublishRedisMessageToSubscribers(options, connectionIds);
        }

        return new HubConnectionCheckResult(connectionIds);
    }

    /// <summary>
    /// Same flow as the method above, but local matches also require the host name. The check of
    /// the shared cache and the publish are still keyed by user and customer only; the host name
    /// travels inside the message.
    /// </summary>
    public async Task<HubConnectionCheckResult> GetConnectionsByUsernameAndHostNameAndPassMessageToRemoteClientsIfAny<T>(HubGetConnectionOptions<T> options)
    {
        //2. Find all clients by connection IDs that match the provided username and client id
        var connectionIds = GetLocalConnectionsByUserNameAndHostName(options.Username, options.CustomerId, options.HostName);

        //3. If this client has multiple PC's, the connectionIds may have more than 1 ID. Therefore, cross reference
        // the normal clients in redis with the found client connections (if any)
        if (!_config.IsCloudMode)
        {
            //4. If no local connections were found and the calling code requested an exception if no local connections exist, throw (this can 
            // occur if an incorrect username is provided, or the client has not yet connected to this server)
            if (connectionIds.IsNullOrEmpty() && options.ShouldThrowException)
            {
                throw new Exception(options.NoConnectionExceptionMessage);
            }

            return new HubConnectionCheckResult(connectionIds);
        }
        
        //5. If this server is working in cloud mode, check to see if there are any Redis subscription on this server
        if (connectionIds.IsNullOrEmpty())
        {
            return await PublishRedisMessageToSubscribers(options);
        }
        
        //6. Get the set of agent information for all connected agents on this server
        var allConnectedAgentsLocally = _connectedAgents
                                                           .Where(kvp => connectionIds.Contains(kvp.Key))
                                                           .Select(kvp => kvp.Value)
                                                           .ToList();

        var key = new RedisStoreKey(options.Username, options.CustomerId, RedisStoreKeyType.Agent);
        
        //7. If message should be published to Redis agent subscriptions, check if the DB has any additional subscriptions (this is only true if
        // this server does not initially contain an SE agent subscription)
        var hasAdditionalSubscriptionItemsInDatabase = RedisSubscriptionHostedService.ShouldPublishMessageToRedisAgentSubscriptions();

        if (hasAdditionalSubscriptionItemsInDatabase)
        {
            hasAdditionalSubscriptionItemsInDatabase = await _redisAgentDataService.HasAdditionalItemsInDbAsync(key, allConnectedAgentsLocally);
        }

        if (hasAdditionalSubscriptionItemsInDatabase)
        {
            return await PublishRedisMessageToSubscribers(options, connectionIds);
        }

        return new HubConnectionCheckResult(connectionIds);
    }

    /// <summary>
    /// Local lookup uses the agent's Equals, so which fields must match depends on AgentInfo.
    /// Unlike the methods above, a local match never triggers a publish, and outside cloud mode a
    /// missed match throws from PublishRedisMessageToSubscribers.
    /// </summary>
    public async Task<HubConnectionCheckResult> GetConnectionByClientInfoAndPassMessageToRemoteClientsIfNotFoundLocally<T>(AgentInfo info, HubGetConnectionOptions<T> options)
    {
        //1. Get the first found connection ID that matches the client info
        var connectionId = GetLocalConnectionByAgentInfo(info, options.CustomerId);

        //2. If a connection was found, return with the connection ID
        if (connectionId != null)
        {
            return new HubConnectionCheckResult(new List<string>() { connectionId });
        }

        //3. No connection was found, so pass the message to all remote clients via Redis
        return await PublishRedisMessageToSubscribers(options);
    }

    /// <summary>
    /// Used when a published message arrives, to decide whether this server holds a connection that
    /// should receive it.
    /// </summary>
    public bool HasLocalConnectionByUsernameAndCustomerId(AgentsHubMethodsRedisMessage message)
    {
        return !GetLocalConnectionsByUserName(message.Key.Username, message.Key.CustomerId).IsNullOrEmpty();
    }

    public bool HasLocalConnectionByUsernameAndCustomerIdAndHostName(AgentsHubMethodsRedisMessage message)
    {
        return !GetLocalConnectionsByUserNameAndHostName(message.Key.Username, message.Key.CustomerId, message.HostName).IsNullOrEmpty();
    }

    /// <summary>
    /// In cloud mode the shared set is read, so hosts connected to other servers are included;
    /// otherwise only this server's agents are listed.
    /// </summary>
    public async Task<List<AgentInformationWithHostnameAndLogsPath>> GetAllLogsPathsAndHostNamesWhereAgentsAreConnectedForUser(string username, string customerId)
    {
        if (_config.IsCloudMode)
        {
            return (await _redisAgentDataService
                         .GetRedisSetValueAsync(
                             new RedisStoreKey(username, customerId, RedisStoreKeyType.Agent)))
                         .Select(agent => new AgentInformationWithHostnameAndLogsPath(agent.HostName, 
                             agent.LogsPath)).ToList();
        }
        
        return _connectedAgents
              .Where(a => a.Value != null && a.Value.UserName.Equals(username, StringComparison.InvariantCultureIgnoreCase) &&
                          a.Value?.CustomerId == customerId)
              .Select(a => new AgentInformationWithHostnameAndLogsPath(a.Value.HostName, a.Value.LogsPath)).ToList();
    }

    /// <summary>
    /// Returns false when neither the given IDs nor a lookup by user yield any connection. Passed
    /// IDs are taken as they are and not checked against the username, and each must exist locally
    /// or the indexer throws.
    /// </summary>
    public async Task<bool> UpdateActiveProjectIdForConnectedAgents(int projectId, string username, string customerId, ICollection<string>? connectionIds = null)
    {
        //0. If connection IDs are not provided, get them using the username and customer id
        if (connectionIds.IsNullOrEmpty())
        {
            connectionIds = GetLocalConnectionsByUserName(username, customerId);
        }

        if (connectionIds.IsNullOrEmpty())
        {
            return false;
        }
        
        //1. Update the local agents
        foreach (var connectionId in connectionIds)
        {
            var info = _connectedAgents[connectionId];
            info.ActiveProjectId = projectId;

            // Info is the same object held in the dictionary and was changed in place above, so
            // the new project ID is already visible to every reader before this call runs.
            _connectedAgents.TryUpdate(connectionId, info, _connectedAgents[connectionId]);
        }
        
        //2. If in cloud mode, update agents in redis cache
        if (_config.IsCloudMode)
        {
            // All updated agents are written to the shared set in one call, after the local
            // update, using the current local objects.
            await _redisAgentDataService.TryAddRedisSetValuesAsync(
                new RedisStoreKey(username, customerId, RedisStoreKeyType.Agent), connectionIds.Select(id => _connectedAgents[id]).ToList());
        }
        
        return true;
    }

    /// <summary>
    /// Throws outside cloud mode, since no other server can exist then. When the cache has no key
    /// for this user, nothing is published and the result holds the given IDs, which are null when
    /// called without local connections.
    /// </summary>
    private async Task<HubConnectionCheckResult> PublishRedisMessageToSubscribers<TValue>(HubGetConnectionOptions<TValue> options,
        ICollection<string>? connectionIds = null)
    {
        //1. Determine if this method was called while the server is not using Redis for disaster recovery (cloud) modes). If so, throw because
        // no remote clients can exist
        if (!_config.IsCloudMode)
        {
            throw new Exception(options.NoConnectionExceptionMessage);
        }
        
        //2. Check to see if any remote connections exist for the provided username and customer ID
        var key = new RedisStoreKey(options.Username, options.CustomerId, RedisStoreKeyType.Agent);
        // An existing key is taken to mean that agents of this user are connected somewhere; it
        // does not check which server holds them.
        var hasRedisRecords = await _redisAgentDataService.HasKeyAsync(key);

        if (!hasRedisRecords)
        {
            //3.1. No remote redis records exist, check to see if the calling id requested an exception to be thrown if 
            // no clients were found locally or remotely
            if (options.ShouldThrowException)
            {
                throw new Exception(options.NoConnectionExceptionMessage);
            }

            //3.2. The calling code did not want an exception, and no local or remote records were found, so return
            // the provided connection IDs without publishing
            return new HubConnectionCheckResult(connectionIds);
        }

        //4. Redis records exist, so there are remote connections on other servers. So
        // send a Redis subscription message to all servers that have these remote connections so these servers can publish to their local connections
        var publishMessage = new AgentsHubMethodsRedisMessage(options.HubMessageType, key, options.Data,
            _instanceIdentifierProvider.GetInstanceIdentifier(), options.HostName);

        // The connection factory is set only in cloud mode, which the check at the top of this
        // method guarantees, so the null-forgiving operator holds here.
        await (await _getRedisConnection!.Invoke()).Connection.GetSubscriber().PublishAsync(RedisChannel.Literal(_config.Redis!.AgentChannel.Channel), 
            JsonConvert.SerializeObject(publishMessage));

        // The true flag marks that the message was published for other servers to deliver.
        return new HubConnectionCheckResult(connectionIds, true);
    }
    
    private string? GetLocalConnectionByAgentInfo(AgentInfo agentInfo, string customerId)
    {
        return _connectedAgents
              .Where(a => a.Value != null && a.Value.Equals(agentInfo) &&
                          a.Value?.CustomerId == customerId)
              .Select(a => a.Key).FirstOrDefault();
    }

    /// <summary>
    /// Returns connection IDs, not agent details; callers check for an empty list to decide whether
    /// this server has a connection for the user.
    /// </summary>
    private List<string> GetLocalConnectionsByUserName(string userName, string customerId)
    {
        return _connectedAgents
               .Where(a => a.Value != null && a.Value.UserName.Equals(userName, StringComparison.InvariantCultureIgnoreCase) &&
                           a.Value?.CustomerId == customerId)
               .Select(a => a.Key).ToList();
    }

    private List<string> GetLocalConnectionsByUserNameAndHostName(string userName, string customerId, string hostName)
    {
        return _connectedAgents
               .Where(a => a.Value != null && a.Value.UserName.Equals(userName, StringComparison.InvariantCultureIgnoreCase) &&
                           a.Value?.CustomerId == customerId &&
                           a.Value?.HostName == hostName)
               .Select(a => a.Key).ToList();
    }
}
