/*
 * A proxy host and the LLM provider configurations it serves; the list starts empty.
 */
namespace BravaTia.BrokerClient.Models.AIProxy.Configuration;

public class ProxyServer
{
    public string Host { get; set; } = string.Empty;
    public List<LLMProviderConfig> LLMProviderConfigs { get; set; } = [];
}
