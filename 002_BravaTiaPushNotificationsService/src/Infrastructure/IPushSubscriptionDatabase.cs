/*
 * Persistence contract for push subscriptions, scoped by username and customer id. In the
 * implementation shown, lookups return null when nothing matches, and removal clears every entry
 * for the user.
 */
using BravaTia.PushNotifications.Service.Models;
using BravaTia.Shared.Models.Notifications;
using System.Threading.Tasks;

namespace BravaTia.PushNotifications.Service.Infrastructure
{
    public interface IPushSubscriptionDatabase
    {
        Task AddAsync(PushSubscriptionApiModel subscription, string customerId);

        Task RemoveByUsernameAsync(string username, string customerId);

        Task<PushSubscriptionModel> GetAsync(string username, string customerId);

        Task<PushSubscriptionModel> GetAsync(string username, BrowserType browserType, string customerId);

        Task<bool> ExistsAsync(string username, string customerId);
    }
}
