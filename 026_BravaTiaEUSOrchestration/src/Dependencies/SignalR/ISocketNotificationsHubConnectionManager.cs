using System.Collections.Generic;
using System.Threading.Tasks;
using BravaTia.EUS.Orchestration.Models.Redis;
using BravaTia.EUS.Orchestration.Models.SignalR;
using BravaTia.Shared.Models.Notifications;

namespace BravaTia.EUS.Orchestration.Dependencies.SignalR;

/// <summary>
/// Tracks notification client connections, keyed by username and customer id, across server
/// instances.
/// </summary>
public interface ISocketNotificationsHubConnectionManager
{
    HubConnectionOverview OnConnectedAsync(string connectionId);

    Task<bool> OnDisconnectedAsync(string connectionId);

    /// <summary>
    /// Checks whether a particular client is connected
    /// </summary>
    Task<HubConnectionCheckResult> HasConnectionAsync(string username, string customerId);

    /// <summary>
    /// Removes the client locally and removes it from the redis db if there are no other clients for that
    /// <see cref="Shared.Models.Notifications.SocketNotificationClientInfo.Username"/>/<see cref="Shared.Models.Notifications.SocketNotificationClientInfo.CustomerId"/> combination connected.
    /// Returns true if a request was published to Redis (with Operation = RemoveUsingOnlyConnectionId),
    /// false if there was no local client or no Redis client. 
    /// </summary>
    Task<bool> TryRemoveExistingClientAndPublishToRedisIfNeededAsync(string username, string customerId);

    Task AddNewClientAsync(SocketNotificationClientInfo clientInfo, string connectionId);

    /// <summary>
    /// A client not found locally gets the notification through a Redis message to the other
    /// instances.
    /// </summary>
    Task<HubConnectionCheckResult> GetConnectionByUserDetailsAndPassMessageToRemoteClientsIfAnyAsync(SocketNotificationsHubGetConnectionOptions options);

    /// <summary>
    /// Returns local connections that have not yet been linked to a username and customer id.
    /// </summary>
    IList<string> GetAllLocalConnectionsWithoutUserDetails();

    /// <summary>
    /// Decides whether a SocketNotificationRedisMessage received from Redis should be handled on
    /// this instance.
    /// </summary>
    bool HasLocalConnection(SocketNotificationRedisMessage message);

    /// <summary>
    /// ConnectionId is not available then, so remove by username and if, for some reason, multiple connections exist - close all of them.
    /// </summary>
    bool TryRemoveLocalClient(string username, string customerId);
}
