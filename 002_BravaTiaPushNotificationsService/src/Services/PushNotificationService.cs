/*
 * Delivers, routes and manages browser push notifications for the users of a customer.
 * ProcessUINotification picks a channel: it queues a serialized web push message when pushing is
 * enabled and a subscription exists, otherwise sends the payload over an open web socket, and
 * otherwise only logs. The dequeuer calls TrySendPushNotification for each queued message, and its
 * result tells whether the send counts as a failure. The subscription methods take the customer
 * from the authentication provider and log errors instead of throwing.
 */
using Lib.Net.Http.WebPush;
using Microsoft.Extensions.DependencyInjection;
using BravaTia.PushNotifications.Service.Infrastructure;
using BravaTia.PushNotifications.Service.Models;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Models.Notifications;
using static BravaTia.Shared.Utils;
using OperationCanceledException = System.OperationCanceledException;
using PushSubscriptionApiModel = BravaTia.PushNotifications.Service.Models.PushSubscriptionApiModel;

namespace BravaTia.PushNotifications.Service.Services
{
    public class PushNotificationService : IPushNotificationService
    {
        private readonly PushServiceClient _pushClient;
        private readonly IPushNotificationsQueueService _pushNotificationsQueueService;
        private readonly ISocketNotificationsHubMethods _socketNotificationsHubMethods;
        private readonly IPushSubscriptionStore _subscriptionStore;
        private readonly ILogger _logger;
        private readonly IAuthenticationProvider _authenticationProvider;
        private readonly IConfig _config;

        public PushNotificationService(PushServiceClient pushClient,
            IPushNotificationsQueueService pushNotificationsQueueService,
            ISocketNotificationsHubMethods socketNotificationsHubMethods, IPushSubscriptionStore subscriptionStore,
            ILogger logger, IAuthenticationProvider authenticationProvider, IConfig config)
        {
            _pushClient = pushClient;
            _pushNotificationsQueueService = pushNotificationsQueueService;
            _subscriptionStore = subscriptionStore;
            _socketNotificationsHubMethods = socketNotificationsHubMethods;
            _logger = logger;
            _authenticationProvider = authenticationProvider;
            _config = config;
        }

        /// <summary>
        /// Static, so one value is shared by every scoped instance; PushNotificationsDequeuer sets
        /// it to false when it stops, which diverts later notifications to web sockets.
        /// </summary>
        public static bool ShouldHandlePushNotifications { get; set; } = true;

        /// <summary>
        /// Returns true on success and also when the push service rejects the message, so only
        /// other exceptions can count toward the dequeuer's retry limit.
        /// </summary>
        public async Task<bool> TrySendPushNotification(WebPushNotificationModel pushMessage, CancellationToken token)
        {
            // This lookup sits outside the try, so a failure here is not caught in this method and
            // reaches the caller.
            var pushSubscription = await _subscriptionStore.GetAsync(pushMessage.Username, pushMessage.CustomerId);

            try
            {
                _logger.Info(FunctionalPart.WebPush, $"SendPushNotification: Sending push notification to {pushSubscription.Username}, customer: {pushSubscription.CustomerId} for {pushSubscription.BrowserType.GetEnumValueName()} browser");
                await _pushClient.RequestPushMessageDeliveryAsync(pushSubscription, pushMessage, token);
            }
            catch (PushServiceClientException e)
            {
                // A rejection from the push service, such as notifications being disabled in the
                // browser, is logged and then treated as handled, reaching the return true below.
                _logger.Error(FunctionalPart.WebPush, $"SendPushNotification: Failed to send push notification to {pushSubscription.Username}, customer {pushSubscription.CustomerId} for {pushSubscription.BrowserType.GetEnumValueName()} browser. Please make sure that browser notifications are enabled on that browser. \n {e.Body}");
            }
            catch (Exception e)
            {
                // Only the scheme, host and port of the subscription endpoint go into the message,
                // to show the address the machine must be able to reach.
                var endpoint = new Uri(pushSubscription.Endpoint);

                var errorMessage = $"Failed to send push notification. Most likely reason that happened " +
                                   $"is because End-User Services couldn't connect to Browser's external notification API because external network connections are blocked." +
                                   $"\nSince the notification was supposed to be sent to {pushSubscription.BrowserType.GetEnumValueName()} browser, please check " +
                                   $"if the machine where End-User Services is installed has access to the following address {endpoint.Scheme}://{endpoint.Host}:{endpoint.Port}" +
                                   ".\nIf send push notifications action will continue failing, it will be turned off until the next End-User Services service restart.";

                _logger.Error(FunctionalPart.WebPush, errorMessage + ".\nError message: " + e.Message);

                // In cloud mode these errors are reported as success and never advance the
                // dequeuer's retry counter; otherwise false counts as one failure.
                return _config.IsCloudMode;
            }

            return true;
        }

        public async Task ProcessUINotification(PushNotificationPayload payload, string customerId)
        {
            _logger.Info(FunctionalPart.WebPush, $"ProcessUINotification: Processing notification {payload.Notification.MessageType} for user {payload.Username} for customer {customerId}");

            try
            {
                // Web push is preferred, but the queue is used only while pushing is enabled and
                // the user has a subscription for this customer.
                if (ShouldHandlePushNotifications 
                    && await _subscriptionStore.SubscriptionExistsAsync(payload.Username, customerId))
                {
                    // The payload is serialized to JSON here; the username and customer id travel
                    // with it so the dequeuer can look the subscription up again.
                    var pushNotification = new WebPushNotificationModel(payload.SerializeToJson())
                    {
                        Username = payload.Username,
                        CustomerId = customerId
                    };
                    _pushNotificationsQueueService.Enqueue(pushNotification);
                    return;
                }

                // Fallback for users without a subscription, or for everyone after web push has
                // been turned off.
                if (await _socketNotificationsHubMethods.HasWebsocketConnectionForUser(payload.Username, customerId))
                {
                    await _socketNotificationsHubMethods.SendWebSocketNotification(payload, customerId);
                    return;
                }
                
                _logger.Warning(FunctionalPart.WebPush, "ProcessUINotification: Could not send notification, couldn't find a web push subscription or connected web socket client for user " + payload.Username + " for customer " + customerId);
            }
            catch (Exception e)
            {
                // Errors from either channel are logged and swallowed, so callers never see an
                // exception.
                _logger.Error(FunctionalPart.WebPush, $"ProcessUINotification: Failed to process notification for user {payload.Username} for customer {customerId}. \n Error: {e.Message}");
            }
        }

        public async Task StoreSubscriptionAsync(PushSubscriptionApiModel subscription)
        {
            // The customer comes from the authenticated caller, not from the subscription model.
            var customerId = _authenticationProvider.CustomerId;
            try
            {
                _logger.Info(FunctionalPart.WebPush, $"{nameof(StoreSubscriptionAsync)}: Storing subscription for user {subscription.Username}, customer: {customerId}, browser type: {subscription.BrowserType.GetEnumValueName()}");
                
                await _subscriptionStore.StoreSubscriptionAsync(subscription, customerId);
            }
            catch (Exception e)
            {
                // Failures are logged at Info level and not rethrown.
                _logger.Info(FunctionalPart.WebPush, $"StoreSubscriptionAsync: Failed to store subscription for user {subscription.Username}, customer: {customerId}, browser type: {subscription.BrowserType.GetEnumValueName()}. \n Error: {e.Message}");
            }
        }

        public async Task DiscardSubscriptionByUsername(string username)
        {
            var customerId = _authenticationProvider.CustomerId;
            try
            {
                _logger.Info(FunctionalPart.WebPush, $"DiscardSubscriptionByUsername: Removing subscription for {username}, customer: {customerId}");
                
                await _subscriptionStore.DiscardSubscriptionByNameAsync(username, customerId);
            }
            catch (Exception e)
            {
                _logger.Error(FunctionalPart.WebPush, $"DiscardSubscriptionByUsername: Failed to remove subscription for {username}, customer: {customerId}. \n Error: {e.Message}");
            }
        }

        /// <summary>
        /// Checks for a subscription in any browser; a null result from the store and a failed
        /// lookup both give false.
        /// </summary>
        public async Task<bool> IsUserStoredForWebPushNotifications(string username)
        {
            var customerId = _authenticationProvider.CustomerId;
            try
            {
                _logger.Info(FunctionalPart.WebPush, $"IsUserStoredForWebPushNotifications: Checking if subscription exists for user {username}, customer {customerId}");
                
                var subscription = await _subscriptionStore.GetAsync(username, customerId);

                return subscription != null;
            }
            catch (Exception e)
            {
                _logger.Error(FunctionalPart.WebPush, $"IsUserStoredForWebPushNotifications: Failed to check if subscription exists for user {username}, customer {customerId}. \n Error: {e.Message}");

                return false;
            }
        }

        /// <summary>
        /// The same check narrowed to one browser type.
        /// </summary>
        public async Task<bool> IsUserStoredForWebPushNotifications(string username, BrowserType browserType)
        {
            var customerId = _authenticationProvider.CustomerId;
            try
            {
                _logger.Info(FunctionalPart.WebPush, $"IsUserStoredForWebPushNotifications: Checking if subscription exists for user {username}, customer {customerId} and browser type {browserType.GetEnumValueName()}");
                
                var subscription = await _subscriptionStore.GetAsync(username, browserType, customerId);

                return subscription != null;
            }
            catch (Exception e)
            {
                _logger.Error(FunctionalPart.WebPush, $"IsUserStoredForWebPushNotifications: Failed to check if subscription exists for user {username}, customer {customerId} and browser type {browserType.GetEnumValueName()}. \n Error: {e.Message}");

                return false;
            }
        }
    }
}
