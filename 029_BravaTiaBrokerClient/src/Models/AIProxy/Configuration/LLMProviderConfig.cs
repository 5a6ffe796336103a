/*
 * Configuration for one LLM provider endpoint on a proxy server. It has the fields of
 * AIProxyAssetInfo except source and generator id.
 */
using BravaTia.BrokerClient.Models.AIProxy.Asset;
using BravaTia.BrokerClient.Models.AIProxy.Enums;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace BravaTia.BrokerClient.Models.AIProxy.Configuration;

public class LLMProviderConfig
{
    /// <summary>
    /// Both JSON libraries serialize the provider type as its name, e.g. OpenAI rather than 1.
    /// </summary>
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public LLMProviderType LlmProviderType { get; set; }
    public int PortNumber { get; set; }
    public bool IsActive { get; set; }
    public bool IsSync { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Hostname { get; set; } = string.Empty;
    /// <summary>
        /// String used by LM to detect the feature for LLMProvider. Eg. open_ai
        /// </summary>
    public string Vendors { get; set; } = string.Empty;
}
