/*
 * The payload shared by the AI proxy asset events. It holds a provider endpoint's type, port,
 * host, active and sync flags, vendor text, source and generator id.
 */
using BravaTia.BrokerClient.Models.AIProxy.Enums;
using BravaTia.BrokerClient.Models.Enums;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace BravaTia.BrokerClient.Models.AIProxy.Asset;

public class AIProxyAssetInfo
{
    /// <summary>
    /// Both attributes make System.Text.Json and Newtonsoft.Json write the provider type as its
    /// name, not its number.
    /// </summary>
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public LLMProviderType LlmProviderType { get; set; }
    public int PortNumber { get; set; }
    public bool IsActive { get; set; }
    public bool IsSync { get; set; }
    public BrokerSource? Source { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Hostname { get; set; } = string.Empty;
    public string Vendors { get; set; } = string.Empty;
    public string GeneratorId { get; set; } = string.Empty;
}
