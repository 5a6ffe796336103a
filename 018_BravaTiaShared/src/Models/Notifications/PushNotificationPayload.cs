/*
 * Wraps a notification together with the username it is meant for, and turns the pair into a JSON
 * string through Newtonsoft.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace BravaTia.Shared.Models.Notifications
{
    public class PushNotificationPayload
    {
        [JsonProperty("notification")]
        public PushNotificationModel Notification { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        public string SerializeToJson()
        {
            // Camel-casing gives the unannotated Icon property the name icon, and this resolver
            // also camel-cases dictionary keys, so a Data key UserId is written as userId.
            var settings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };

            return JsonConvert.SerializeObject(this, settings);
        }
    }
}
