using BravaTia.BrokerClient.Models.Enums;
using System.Text.Json.Serialization;

namespace BravaTia.BrokerClient.Models
{
    /// <summary>
    /// Base class for all broker commands.
    /// </summary>
    public class BaseBrokerRequest
    {
        /// <summary>
        /// Stored with the kind set to Unspecified, so no time zone conversion is applied on
        /// serialization.
        /// </summary>
        private DateTime? _serverLocalTime;
        /// <summary>
        /// Time of the Db server.
        /// </summary>
        public DateTime? ServerLocalTime
        {
            get => _serverLocalTime;
            set
            {
                // Assigning null leaves the previous value unchanged, so the property cannot be
                // cleared once it has been set.
                if (value.HasValue)
                    _serverLocalTime = DateTime.SpecifyKind(value.Value, DateTimeKind.Unspecified);
            }
        }

        public long MsgId { get; set; }

        /// <summary>
        /// Both System.Text.Json and Newtonsoft.Json use the name "offline", so the two serializers
        /// produce the same wire field.
        /// </summary>
        [JsonPropertyName("offline")]
        [Newtonsoft.Json.JsonProperty("offline")]
        public bool IsOffline { get; set; }

        public string? BrokerId { get; set; }

        public DateTime? ServerUtcTime { get; set; }

        public string? Timezone { get; set; }

        /// <summary>
        /// Holds the source which originally sent the message.
        /// </summary>
        public BrokerSource? Source { get; set; } = null;
    }
}
