/*
 * Carries one push notification's title, body, message type and extra data, with each JSON name
 * set explicitly for Newtonsoft.
 */
using Newtonsoft.Json;

namespace BravaTia.Shared.Models.Notifications
{
    public class PushNotificationModel
    {
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("body")]
        public string Body { get; set; }
        [JsonProperty("messageType")]
        public string MessageType { get; set; }
        /// <summary>
        /// Computed with no setter, so it always reads favicon.ico and deserialization never
        /// changes it.
        /// </summary>
        public string Icon => "favicon.ico";
        [JsonProperty("data")]
        public Dictionary<string, object> Data { get; set; }
    }
}
