/*
 * Request body naming only the user whose subscription is to be removed.
 */
namespace BravaTia.PushNotifications.Service.Models
{
    public class SubscriptionDeleteModel
    {
        public string Username { get; set; }
    }
}
