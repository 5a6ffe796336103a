/*
 * Stores push subscriptions either in Redis or in a local LiteDB file, chosen on every call by
 * IConfig.IsCloudMode. Every operation is keyed by username plus customer id. In cloud mode it
 * builds a RedisStoreKey of type PushSubscription and delegates to the Redis data service.
 * Otherwise it queries the "subscriptions" collection, where username matches ignore case but
 * customer id must match exactly. The LiteDB file is opened in the constructor regardless of mode
 * and is released by Dispose.
 */
using LiteDB;
using Microsoft.Extensions.Configuration;
using BravaTia.EUS.Orchestration.Dependencies.Redis;
using BravaTia.PushNotifications.Service.Infrastructure;
using BravaTia.PushNotifications.Service.Models;
using BravaTia.Shared.DI;
using BravaTia.Shared.Models.Notifications;
using BravaTia.Shared.Models.Redis;
using System;
using System.IO;
using System.Threading.Tasks;

namespace BravaTia.PushNotifications.Service.Persistence
{
    public class PushSubscriptionDatabase : IPushSubscriptionDatabase, IDisposable
    {
        /// <summary>
        /// Name of the connection-string entry holding the LiteDB connection string; the directory
        /// check below reads a separate entry.
        /// </summary>
        private const string LITEDB_CONNECTION_STRING_NAME = "PushSubscriptionLiteDBDatabase";
        private const string SUBSCRIPTIONS_COLLECTION_NAME = "subscriptions";

        private readonly LiteDatabase _liteDatabase;

        /// <summary>
        /// Typed view over the LiteDB collection, bound once in the constructor and used by every
        /// local-mode query.
        /// </summary>
        private readonly ILiteCollection<PushSubscriptionModel> _subscriptions;

        private readonly ILogger _logger;

        private readonly IConfig _config;

        private readonly IRedisPushSubscriptionDataService _redisPushSubscriptionDataService;

        public PushSubscriptionDatabase(IConfiguration configuration, ILogger logger, IConfig config, IRedisPushSubscriptionDataService redisPushSubscriptionDataService)
        {
            _logger = logger;
            _config = config;
            _redisPushSubscriptionDataService = redisPushSubscriptionDataService;

            // Makes sure the configured directory exists before LiteDB opens its file.
            if(!Directory.Exists(configuration.GetConnectionString("PushSubscriptionDataBaseDirectory")))
            {
                Directory.CreateDirectory(configuration.GetConnectionString("PushSubscriptionDataBaseDirectory"));
            }

            _liteDatabase = new LiteDatabase(configuration.GetConnectionString(LITEDB_CONNECTION_STRING_NAME));

            _subscriptions = _liteDatabase.GetCollection<PushSubscriptionModel>(SUBSCRIPTIONS_COLLECTION_NAME);
        }

        public async Task AddAsync(PushSubscriptionApiModel subscription, string customerId)
        {
            // Only Endpoint and Keys are copied from the web push subscription. SubscribedAt uses
            // local time.
            var subscriptionModel = new PushSubscriptionModel
            {
                Endpoint = subscription.Subscription.Endpoint,
                Keys = subscription.Subscription.Keys,
                Username = subscription.Username,
                SubscribedAt = DateTime.Now,
                BrowserType = subscription.BrowserType,
                CustomerId = customerId
            };

            _logger.Info(DIDependencies.Logging.FunctionalPart.PushNotificationPushSubscribe, $"Adding a new subscription for user {subscription.Username} with customer id: {customerId}");

            // In cloud mode the model goes to Redis under a key built from username and customer
            // id, and LiteDB is untouched.
            if (_config.IsCloudMode)
            {
                var redisStoreKey = new RedisStoreKey(subscription.Username, customerId, RedisStoreKeyType.PushSubscription);

                await _redisPushSubscriptionDataService.TryAddRedisSetValueAsync(redisStoreKey, subscriptionModel);
            }
            else
            {
                // Insert always adds a new document and does no deduplication here;
                // PushSubscriptionStore removes the user's entries before calling this method.
                _subscriptions.Insert(subscriptionModel);
            }

            _logger.Info(DIDependencies.Logging.FunctionalPart.PushNotificationPushSubscribe, $"Added subscription for {subscription.Username}, customerId: {customerId}, browser type: {Enum.GetName(typeof(BrowserType), subscription.BrowserType)}");
        }

        public async Task RemoveByUsernameAsync(string username, string customerId)
        {
            _logger.Info(DIDependencies.Logging.FunctionalPart.PushNotificationPushSubscribe, $"Removing subscription for the following user: {username} and customerId: {customerId}");

            // Same mode split as AddAsync, so removal reaches only the store that the current mode
            // writes to.
            if (_config.IsCloudMode)
            {
                var redisStoreKey = new RedisStoreKey(username, customerId, RedisStoreKeyType.PushSubscription);

                await _redisPushSubscriptionDataService.TryRemoveAll(redisStoreKey);
            }
            else
            {
                // Deletes every document for the user and customer, whatever the browser type. The
                // username match ignores case, so "Anna" also removes "anna".
                _subscriptions.DeleteMany(subscription => subscription.Username.Equals(username, StringComparison.InvariantCultureIgnoreCase) && subscription.CustomerId == customerId);
            }
        }

        public async Task<PushSubscriptionModel> GetAsync(string username, string customerId)
        {
            _logger.Info(DIDependencies.Logging.FunctionalPart.PushNotificationPushSubscribe, $"Trying to get the subscription for user: {username}, customerId: {customerId}");

            // Redis returns the single value stored under the user's key.
            if (_config.IsCloudMode)
            {
                var redisStoreKey = new RedisStoreKey(username, customerId, RedisStoreKeyType.PushSubscription);

                return await _redisPushSubscriptionDataService.GetRedisSetSingleValueAsync(redisStoreKey);
            }
            else
            {
                // FindOne returns the first match or null, so with several documents for one user
                // only one is returned.
                return _subscriptions.FindOne(sub => sub.Username.Equals(username, StringComparison.InvariantCultureIgnoreCase) && sub.CustomerId == customerId);
            }

        }

        public async Task<PushSubscriptionModel> GetAsync(string username, BrowserType browserType, string customerId)
        {
            _logger.Info(DIDependencies.Logging.FunctionalPart.PushNotificationPushSubscribe,
                $"Trying to get a subscription for user: {username}, browser: {browserType} with customerId: {customerId}");

            PushSubscriptionModel result;

            // The Redis key does not include the browser type, so the value is fetched first and
            // filtered afterwards.
            if (_config.IsCloudMode)
            {
                var redisStoreKey = new RedisStoreKey(username, customerId, RedisStoreKeyType.PushSubscription);

                var single = await _redisPushSubscriptionDataService.GetRedisSetSingleValueAsync(redisStoreKey);
                // For example, if the stored value is for Chrome and Firefox is requested, the
                // result is null, just as when no value exists.
                result = single != null && single.BrowserType == browserType
                    ? single
                    : null;
            }
            else
            {
                // In local mode the browser type is part of the query itself.
                result = _subscriptions.FindOne(sub =>
                sub.Username.Equals(username, StringComparison.InvariantCultureIgnoreCase)
                && sub.BrowserType == browserType
                && sub.CustomerId == customerId);
            }

            // On a hit, the log line uses the model's string form.
            var message = result == null
                ? $"Failed to get subscription for user: {username}, browser: {browserType} with customerId: {customerId}"
                : $"Subscription info: {result}";

            _logger.Info(DIDependencies.Logging.FunctionalPart.PushNotificationPushSubscribe, message);

            return result;
        }

        public async Task<bool> ExistsAsync(string username, string customerId)
        {
            _logger.Info(DIDependencies.Logging.FunctionalPart.PushNotificationPushSubscribe, $"Checking if subscription exists for user: {username} with customerId: {customerId}");

            if (_config.IsCloudMode)
            {
                var redisStoreKey = new RedisStoreKey(username, customerId, RedisStoreKeyType.PushSubscription);

                // Only tests whether the key is present; it does not read or check the stored
                // value.
                return await _redisPushSubscriptionDataService.HasKeyAsync(redisStoreKey);
            }
            else
            {
                // Same matching rule as the other local queries: username ignores case, customer
                // id must be exact.
                return _subscriptions.Exists(sub => sub.Username.Equals(username, StringComparison.InvariantCultureIgnoreCase) && sub.CustomerId == customerId);
            }
        }

        /// <summary>
        /// Closes the LiteDB file opened in the constructor; Redis data is not affected.
        /// </summary>
        public void Dispose()
        {
            _liteDatabase.Dispose();
        }
    }
}
