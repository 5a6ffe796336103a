/*
 * Background host service that drains the push notification queue on a thread-pool task and hands
 * each message to a freshly scoped IPushNotificationService for delivery. Failed sends are
 * counted, and after MaxRetryCounterValue failures in a row the service stops itself. Stopping
 * cancels the shared token and clears the static
 * PushNotificationService.ShouldHandlePushNotifications flag, so later notifications go over web
 * sockets instead of the queue. It also tells connected socket clients about the change.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using BravaTia.PushNotifications.Service.Infrastructure;
using BravaTia.PushNotifications.Service.Models;
using BravaTia.PushNotifications.Service.Services;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;

namespace BravaTia.PushNotifications.Service
{
    public class PushNotificationsDequeuer : IHostedService
    {
        /// <summary>
        /// Owned here and cancelled only by StopAsync; cancelling it ends the loop and aborts a
        /// pending DequeueAsync wait.
        /// </summary>
        private readonly CancellationTokenSource _stopTokenSource = new();
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly IPushNotificationsQueueService _messagesQueueService;
        private readonly ILogger _logger;
        /// <summary>
        /// Number of failed sends in a row; only the dequeue loop writes it.
        /// </summary>
        private int _retryCounter;
        private Task? _dequeueMessagesTask;
        private const int MaxRetryCounterValue = 30;

        public PushNotificationsDequeuer(IServiceScopeFactory serviceScopeFactory,
            IPushNotificationsQueueService messagesQueueService, ILogger logger)
        {
            _serviceScopeFactory = serviceScopeFactory;
            _messagesQueueService = messagesQueueService;
            _logger = logger;
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            _logger.Info(FunctionalPart.PushNotification, "PushNotificationsDequeuer: Starting push notifications dequeuer service.");
            // Returns at once so host start-up is not blocked; the host's token is not passed to
            // the loop, which watches _stopTokenSource instead.
            _dequeueMessagesTask = Task.Run(DequeueMessagesAsync);
            return Task.CompletedTask;
        }
        
        public async Task StopAsync(CancellationToken cancellationToken)
        {
            _logger.Info(FunctionalPart.PushNotification, "PushNotificationsDequeuer: Stopping push notifications dequeuer service.");

            _stopTokenSource.Cancel();

            // From now on ProcessUINotification skips the queue and falls back to web sockets.
            PushNotificationService.ShouldHandlePushNotifications = false;

            using IServiceScope serviceScope = _serviceScopeFactory.CreateScope();
            var socketApiMethods = serviceScope.ServiceProvider.GetService<ISocketNotificationsHubMethods>();
            if (socketApiMethods != null)
            {
                await socketApiMethods.SendChangeReceivedNotificationTypeMessage();
            }
            
            // Waits until the loop task finishes or the host's token fires, whichever comes first;
            // a delay of -1 never ends on its own.
            await Task.WhenAny(_dequeueMessagesTask!, Task.Delay(-1, cancellationToken));
        }

        private async Task DequeueMessagesAsync()
        {
            while (!_stopTokenSource.IsCancellationRequested)
            {
                var wasProcessedSuccessfully = true;
                WebPushNotificationModel pushMessage = await _messagesQueueService.DequeueAsync(_stopTokenSource.Token);
                
                _logger.Info(FunctionalPart.PushNotification, $"PushNotificationsDequeuer: Got a message for username: {pushMessage.Username}, customer: {pushMessage.CustomerId}.");
                
                // Checked again because cancellation may arrive while the message was being
                // awaited.
                if (!_stopTokenSource.IsCancellationRequested)
                {
                    // A new scope per message, because IPushNotificationService and its store are
                    // scoped while this service is a singleton.
                    using (IServiceScope serviceScope = _serviceScopeFactory.CreateScope())
                    {
                        var pushNotificationService = serviceScope.ServiceProvider.GetService<IPushNotificationService>();

                        if (pushNotificationService == null)
                        {
                            _logger.Warning(FunctionalPart.PushNotification,
                                "DequeueMessagesAsync: GetService<IPushNotificationService> returned null. Dependency registration needs to be checked.");
                            // Skips the counter update, so a missing registration counts neither
                            // as a success nor as a failure.
                            continue;
                        }

                        wasProcessedSuccessfully = await pushNotificationService.TrySendPushNotification(pushMessage, _stopTokenSource.Token);
                    }
                }

                // Example: 29 failures followed by one success resets the counter to 0; 30
                // failures in a row reach the limit below.
                _retryCounter = wasProcessedSuccessfully ? 0 : _retryCounter + 1;
                
                if (_retryCounter == MaxRetryCounterValue)
                {
                    //Stop sending web push notifications.
                    await StopAsync(_stopTokenSource.Token);
                }
            }
            
            _logger.Info(FunctionalPart.PushNotification, "PushNotificationsDequeuer: Cancellation requested for the dequeuer. Push Notifications won't be processed any more.");
        }
    }
}
