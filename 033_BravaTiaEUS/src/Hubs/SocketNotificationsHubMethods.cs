/*
 * Sends notifications to web UI socket clients from outside the hub through IHubContext.
 * SendWebSocketNotification routes by username and customer: the connection manager relays the
 * payload to other EUS instances where needed, and the local send goes to the user's first local
 * connection. SendChangeReceivedNotificationTypeMessage tells local connections that have not yet
 * subscribed to switch to socket notifications. HasWebsocketConnectionForUser applies the same
 * test as the hub's IsSubscribed. Send failures are logged and never thrown to the caller.
 */
#region

using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using BravaTia.EUS.Orchestration.Dependencies.SignalR;
using BravaTia.EUS.Orchestration.Models.Redis;
using BravaTia.EUS.Orchestration.Models.SignalR;
using BravaTia.Shared;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Models.Notifications;

#endregion

namespace BravaTia.EUS.Hubs
{
    public class SocketNotificationsHubMethods : ISocketNotificationsHubMethods
    {
        private readonly ISocketNotificationsHubConnectionManager _socketNotificationsHubConnectionManager;
        private IHubContext<SocketNotificationsHub> HubContext { get; }

        private ILogger Logger { get; }

        public SocketNotificationsHubMethods(
            IHubContext<SocketNotificationsHub> hubContext,
            ILogger logger,
            ISocketNotificationsHubConnectionManager socketNotificationsHubConnectionManager
        )
        {
            HubContext = hubContext;
            Logger = logger;
            _socketNotificationsHubConnectionManager = socketNotificationsHubConnectionManager;
        }

        public async Task SendWebSocketNotification(PushNotificationPayload pushMessage, string customerId)
        {
            // Get connections by customer ID, username and pass message to a remote EUS, if any exist
            var hubConnectionOptions = new SocketNotificationsHubGetConnectionOptions(
                                                                                      SocketNotificationRedisMessageType.SendNotification,
                                                                                      pushMessage,
                                                                                      pushMessage.Username,
                                                                                      customerId
                                                                                     );
            // The recipient is pushMessage.Username, so the payload must carry the username.
            // Remote delivery happens inside this call.
            var hubConnectionCheckResult = await _socketNotificationsHubConnectionManager.GetConnectionByUserDetailsAndPassMessageToRemoteClientsIfAnyAsync(hubConnectionOptions);
            if (!hubConnectionCheckResult.HasConnectionOnThisEusInstance)
            {
                // No local connection means nothing is sent from this instance.
                return;
            }

            try
            {
                Logger.Info(FunctionalPart.WebUi, $"SendWebSocketNotification: Sending web socket notification to user {pushMessage.Username}, customer {customerId}");
                // Only FirstConnection receives the message; this fits OnSubscribe leaving one
                // client per user and customer. The client handler name is "SendNotification".
                await HubContext.Clients.Client(hubConnectionCheckResult.FirstConnection).SendAsync("SendNotification", pushMessage);
            }
            catch (System.Exception e)
            {
                Logger.Error(FunctionalPart.WebUi, $"SendWebSocketNotification: Could not send web socket notification to user {pushMessage.Username}, customer {customerId}", e);
            }
        }

        /// <summary>
        /// Broadcast to local connections that have not subscribed, telling them to move from push
        /// to socket notifications.
        /// </summary>
        public async Task SendChangeReceivedNotificationTypeMessage()
        {
            try
            {
                // These are connections that connected but never called OnSubscribe, so no user
                // details are stored for them. Only this instance's connections are reached.
                var connectionIds = _socketNotificationsHubConnectionManager.GetAllLocalConnectionsWithoutUserDetails();
                // Both null and an empty set end the method without logging or sending.
                if (connectionIds.IsNullOrEmpty())
                {
                    return;
                }

                Logger.Info(FunctionalPart.WebUi, "SendChangeReceivedNotificationTypeMessage: Sending change notifications type message.");

                // The message carries no payload; clients react to the
                // "SwitchToSocketNotifications" handler name alone.
                await HubContext.Clients.Clients(connectionIds.ToList()).SendAsync("SwitchToSocketNotifications");
            }
            catch (System.Exception e)
            {
                Logger.Error(FunctionalPart.WebUi, "SendChangeReceivedNotificationTypeMessage: Could not send the message to change subscribed notification type from push to websocket.", e);
            }
        }

        public async Task<bool> HasWebsocketConnectionForUser(string username, string customerId)
        {
            var connectionCheckResult = await _socketNotificationsHubConnectionManager.HasConnectionAsync(username, customerId);

            // True for a connection on this instance or one recorded in Redis, so a user connected
            // only to another instance still counts.
            return connectionCheckResult.HasConnectionOnThisEusInstance || connectionCheckResult.ConnectionExistsInRedis;
        }
    }
}
