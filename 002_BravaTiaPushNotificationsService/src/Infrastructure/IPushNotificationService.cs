/*
 * Contract for the whole notification flow: handing a UI payload on for a customer, sending a
 * queued web push message, and managing a user's subscription by username.
 */
using BravaTia.PushNotifications.Service.Models;
using BravaTia.Shared.Models.Notifications;
using System.Threading;
using System.Threading.Tasks;

namespace BravaTia.PushNotifications.Service.Infrastructure
{
    public interface IPushNotificationService
    {
        Task ProcessUINotification(PushNotificationPayload payload, string customerId);

        /// <summary>
        /// Reports success as a boolean instead of throwing, and takes a cancellation token.
        /// </summary>
        Task<bool> TrySendPushNotification(WebPushNotificationModel pushMessage, CancellationToken token);

        Task StoreSubscriptionAsync(PushSubscriptionApiModel subscription);

        Task DiscardSubscriptionByUsername(string username);

        Task<bool> IsUserStoredForWebPushNotifications(string username);

        /// <summary>
        /// Narrows the check to a subscription recorded for one browser type.
        /// </summary>
        Task<bool> IsUserStoredForWebPushNotifications(string username, BrowserType browserType);
    }
}
