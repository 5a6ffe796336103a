using System.Threading.Tasks;
using BravaTia.EUS.Orchestration.Models.Redis;
using BravaTia.EUS.Orchestration.Models.SignalR;
using BravaTia.Shared.Models;

namespace BravaTia.EUS.Orchestration.Dependencies.SignalR;

/// <summary>
/// Tracks log viewer connections on this instance and forwards messages to other instances through
/// Redis.
/// </summary>
public interface ILogWindowHubConnectionManager
{
    HubConnectionOverview OnConnectedAsync(string connectionId);

    /// <summary>
    /// The returned flag reports the outcome of the disconnect.
    /// </summary>
    Task<bool> OnDisconnectedAsync(string connectionId);

    Task AddNewClientAsync(LogWindowClientInfo clientInfo, string connectionId);

    Task<bool> HasConnectionAsync(string username, string customerId);

    /// <summary>
    /// Called by the <see cref="IRedisMessageHandler"/> to perform the requested hub method if it's present locally,
    /// i.e. if it isn't just getting propagated to other <see cref="IRedisMessageHandler"/>.
    /// </summary>
    /// <returns>True if connection is found locally</returns>
    bool HasLocalConnection(LogWindowRedisMessage message);

    /// <summary>
    /// Local matches are handled here, and the message is passed on through Redis for clients on
    /// other instances.
    /// </summary>
    Task<HubConnectionCheckResult> GetConnectionsByUsernameAndPassMessageToRemoteClientsIfAny<T>(LogWindowHubGetConnectionOptions<T> options);
}
