using System.Threading.Tasks;
using BravaTia.EUS.Orchestration.Models.Redis;
using BravaTia.EUS.Orchestration.Models.SignalR;
using BravaTia.Shared.Models;

namespace BravaTia.EUS.Orchestration.Dependencies.SignalR;

/// <summary>
/// Tracks personal dashboard connections for released-process actions, such as showing screenshots,
/// across instances.
/// </summary>
public interface IPersonalDashboardAgentActionsHubConnectionManager
{
    HubConnectionOverview OnConnectedAsync(string connectionId);

    Task<bool> OnDisconnectedAsync(string connectionId);

    Task AddNewClientAsync(PersonalDashboardAgentActionsClientInfo clientInfo, string connectionId);

    /// <summary>
    /// Called by the <see cref="IRedisMessageHandler"/> to perform the requested hub method if it's present locally,
    /// i.e. if it isn't just getting propagated to other <see cref="IRedisMessageHandler"/>.
    /// </summary>
    /// <returns>True if connection is found locally</returns>
    bool HasLocalConnection(PersonalDashboardAgentActionsRedisMessage message);

    /// <summary>
    /// Looks only at connections held by this instance.
    /// </summary>
    PersonalDashboardAgentActionsClientInfo GetLocalConnectedClientInfo(string connectionId);

    Task<HubConnectionCheckResult> GetConnectionsByUsernameAndPassMessageToRemoteClientsIfAny<T>(PersonalDashboardAgentActionsHubGetConnectionOptions<T> options);
}
