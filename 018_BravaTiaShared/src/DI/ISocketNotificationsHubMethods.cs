/*
 * Hub calls that push a notification to a customer, send a notification type change, and check a
 * user's socket connection.
 */
using System.Threading.Tasks;
using BravaTia.Shared.Models.Notifications;

namespace BravaTia.Shared.DI;

public interface ISocketNotificationsHubMethods
{
    Task SendWebSocketNotification(PushNotificationPayload pushMessage, string customerId);
    Task SendChangeReceivedNotificationTypeMessage();
    Task<bool> HasWebsocketConnectionForUser(string username, string customerId);
}
