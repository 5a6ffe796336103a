/*
 * Hand-off point where web push messages are queued and later awaited one at a time.
 */
using BravaTia.PushNotifications.Service.Models;
using System.Threading;
using System.Threading.Tasks;

namespace BravaTia.PushNotifications.Service.Infrastructure
{
    public interface IPushNotificationsQueueService
    {
        void Enqueue(WebPushNotificationModel message);

        Task<WebPushNotificationModel> DequeueAsync(CancellationToken cancellationToken);
    }
}
