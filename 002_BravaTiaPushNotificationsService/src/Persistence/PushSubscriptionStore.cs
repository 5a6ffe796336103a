/*
 * Thin layer that forwards each call to IPushSubscriptionDatabase with the same username and
 * customer id. Its only logic is in storing, which first removes the user's existing subscriptions
 * and then adds the new one.
 */
using BravaTia.PushNotifications.Service.Infrastructure;
using BravaTia.PushNotifications.Service.Models;
using BravaTia.Shared.Models.Notifications;
using System.Threading.Tasks;

namespace BravaTia.PushNotifications.Service.Persistence
{
    public class PushSubscriptionStore : IPushSubscriptionStore
    {
        private readonly IPushSubscriptionDatabase _database;

        public PushSubscriptionStore(IPushSubscriptionDatabase database)
        {
            _database = database;
        }

        public async Task<PushSubscriptionModel> GetAsync(string username, string customerId)
        {
            return await _database.GetAsync(username, customerId);
        }

         public async Task<PushSubscriptionModel> GetAsync(string username, BrowserType browserType, string customerId)
        {
            return await _database.GetAsync(username, browserType, customerId);
        }

        public async Task<bool> SubscriptionExistsAsync(string username, string customerId)
        {
            return await _database.ExistsAsync(username, customerId);
        }

        /// <summary>
        /// Removal comes before insertion so that earlier entries for this user and customer, on
        /// any browser, do not pile up next to the new one. The two calls are awaited one after the
        /// other, so the add only runs after the removal has finished.
        /// </summary>
        public async Task StoreSubscriptionAsync(PushSubscriptionApiModel subscription, string customerId)
        {
            await _database.RemoveByUsernameAsync(subscription.Username, customerId);

            await _database.AddAsync(subscription, customerId);
        }

        public async Task DiscardSubscriptionByNameAsync(string username, string customerId)
        {
            await _database.RemoveByUsernameAsync(username, customerId);
        }
    }
}
