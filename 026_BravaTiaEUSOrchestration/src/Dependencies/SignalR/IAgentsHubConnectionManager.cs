using System.Collections.Generic;
using System.Threading.Tasks;
using BravaTia.EUS.Orchestration.Models.Redis;
using BravaTia.EUS.Orchestration.Models.SignalR;
using BravaTia.Shared.Models;

namespace BravaTia.EUS.Orchestration.Dependencies.SignalR;

/// <summary>
/// Tracks agent connections on this instance and forwards messages to other instances when the
/// target client is not connected locally.
/// </summary>
public interface IAgentsHubConnectionManager
{
    HubConnectionOverview OnConnectedAsync(string connectionId);

    Task OnDisconnectedAsync(string connectionId);

    AgentInfo GetLocalConnectedClientInfo(string connectionId);

    /// <summary>
    /// Counts only connections held by this instance, not those on other instances.
    /// </summary>
    int GetLocalClientsCountForUser(string username, string customerId);

    int GetTotalLocalClientsCount();

    Task UpdateConnectedClientInfo(string connectionId, AgentInfo updatedInfo);

    Task UpdateAgentMinimumLogLevel(string username, string customerId, string hostName, string minimumLogEventLevel);

    Task<AgentInfo> GetFirstClientInfoForUserAsync(string username, string customerId);

    Task<string> GetAgentMinimumLogLevel(string username, string customerId, string hostName);

    /// <summary>
    /// Local connections matching the username are returned, and the message is also forwarded
    /// through Redis so that remote clients receive it.
    /// </summary>
    Task<HubConnectionCheckResult> GetConnectionsByUsernameAndPassMessageToRemoteClientsIfAny<T>(HubGetConnectionOptions<T> options);

    Task<HubConnectionCheckResult> GetConnectionsByUsernameAndHostNameAndPassMessageToRemoteClientsIfAny<T>(HubGetConnectionOptions<T> options);

    /// <summary>
    /// Checks whether the target client is connected locally and passes the message to it, if so.
    /// Returns the local connection's id, if any.
    /// </summary>
    Task<HubConnectionCheckResult> GetConnectionByClientInfoAndPassMessageToRemoteClientsIfNotFoundLocally<T>(AgentInfo info, HubGetConnectionOptions<T> options);

    /// <summary>
    /// Used when handling a message that came from Redis, to decide whether this instance should
    /// run the hub method.
    /// </summary>
    bool HasLocalConnectionByUsernameAndCustomerId(AgentsHubMethodsRedisMessage message);

    bool HasLocalConnectionByUsernameAndCustomerIdAndHostName(AgentsHubMethodsRedisMessage message);

    Task<List<Shared.Models.AgentInformationWithHostnameAndLogsPath>> GetAllLogsPathsAndHostNamesWhereAgentsAreConnectedForUser(string username, string customerId);

    /// <summary>
    /// Call the remote clients' SignalR methods to update the local project id associated with them.
    /// </summary>
    Task<bool> UpdateActiveProjectIdForConnectedAgents(int projectId, string username, string customerId, ICollection<string> connectionIds = null);
}
