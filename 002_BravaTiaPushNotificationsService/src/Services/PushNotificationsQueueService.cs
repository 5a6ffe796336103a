/*
 * In-memory queue of web push messages whose semaphore count tracks the queued items. DequeueAsync
 * waits asynchronously until Enqueue has added an item or the token is cancelled.
 */
using System.Collections.Concurrent;
using BravaTia.PushNotifications.Service.Infrastructure;
using BravaTia.PushNotifications.Service.Models;

namespace BravaTia.PushNotifications.Service.Services
{
    public class PushNotificationsQueueService : IPushNotificationsQueueService
    {
        private readonly ConcurrentQueue<WebPushNotificationModel> _messages = new();
        private readonly SemaphoreSlim _messageEnqueuedSignal = new(0);
        
        public void Enqueue(WebPushNotificationModel message)
        {
            if (message is null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            _messages.Enqueue(message);
            // Released only after the item is added, so a woken reader finds it.
            _messageEnqueuedSignal.Release();
        }

        public async Task<WebPushNotificationModel> DequeueAsync(CancellationToken cancellationToken)
        {
            // On cancellation, WaitAsync throws OperationCanceledException instead of returning.
            await _messageEnqueuedSignal.WaitAsync(cancellationToken);
            
            _messages.TryDequeue(out WebPushNotificationModel? message);

            return message;
        }
    }
}
