namespace BravaTia.BrokerClient.Models.AIProxy.Configuration;

/// <summary>
/// Request model for AI Proxy configuration updates.
/// Sent from broker to cloud broker agent when configuration changes are detected.
/// </summary>
public class AIProxyConfigurationRequest : BaseAIProxyRequest
{
    /// <summary>
    /// Complete AI Proxy configuration including servers, receivers, and advanced settings
    /// </summary>
    public AIProxyConfiguration Configuration { get; set; } = null!;

    /// <summary>
    /// Hostname of the machine running this AI Proxy configurator instance.
    /// Used by the downstream event consumer to notify the configurator via Kafka
    /// so that it reads the new configuration immediately instead of polling on a timer.
    /// </summary>
    public string Hostname { get; set; } = null!;
}
