/*
 * Incoming subscription request: the web push endpoint and keys, plus the browser type and
 * username they belong to.
 */
using Lib.Net.Http.WebPush;
using BravaTia.Shared.Models.Notifications;

namespace BravaTia.PushNotifications.Service.Models
{
    public class PushSubscriptionApiModel
    {
        public PushSubscription Subscription { get; set; }

        public BrowserType BrowserType { get; set; }

        public string Username { get; set; }
    }
}
