/*
 * Subscription storage as seen by callers, scoped by username and customer id. In the
 * implementation shown, storing first discards the user's earlier subscription, so re-subscribing
 * replaces it.
 */
using BravaTia.PushNotifications.Service.Models;
using BravaTia.Shared.Models.Notifications;
using System.Threading.Tasks;

namespace BravaTia.PushNotifications.Service.Infrastructure
{
    public interface IPushSubscriptionStore
    {
        Task StoreSubscriptionAsync(PushSubscriptionApiModel subscription, string customerId);

        Task DiscardSubscriptionByNameAsync(string username, string customerId);

        Task<PushSubscriptionModel> GetAsync(string username, string customerId);

        Task<bool> SubscriptionExistsAsync(string username, string customerId);

        Task <PushSubscriptionModel> GetAsync(string username, BrowserType browserType, string customerId);
    }
}
