/*
 * Push message extended with the recipient's username and customer id, so it stays addressable
 * while queued.
 */
using Lib.Net.Http.WebPush;

namespace BravaTia.PushNotifications.Service.Models
{
    public class WebPushNotificationModel : PushMessage
    {
        public WebPushNotificationModel(string content) : base(content)
        {

        }

        public string Username { get; set; }
        public string CustomerId { get; set; }
    }
}
