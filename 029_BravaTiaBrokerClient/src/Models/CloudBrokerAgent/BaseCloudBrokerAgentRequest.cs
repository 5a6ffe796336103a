/*
 * Common header for messages to the cloud broker agent: source (Broker by default), message id,
 * offline flag, broker id, and server local and UTC times with a timezone.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models.CloudBrokerAgent;

public class BaseCloudBrokerAgentRequest
{
    public BrokerSource? Source { get; set; } = BrokerSource.Broker;

    private DateTime? _serverLocalTime;

    public DateTime? ServerLocalTime
    {
        get => _serverLocalTime;
        set
        {
            // Null is ignored, so a local time once set can't be cleared through this setter.
            if (value != null) // BrokerClient JSON is always of kind unspecified
                _serverLocalTime = DateTime.SpecifyKind(value.Value, DateTimeKind.Unspecified);
        }
    }

    public long MsgId { get; set; }

    /// <summary>
    /// Both attributes give IsOffline the wire name offline, so Newtonsoft and System.Text.Json
    /// write and read the same name.
    /// </summary>
    [JsonPropertyName("offline")]
    [JsonProperty("offline")]
    public bool IsOffline { get; set; }

    public string BrokerId { get; set; }

    public DateTime? ServerUtcTime { get; set; }

    public string Timezone { get; set; }
}
