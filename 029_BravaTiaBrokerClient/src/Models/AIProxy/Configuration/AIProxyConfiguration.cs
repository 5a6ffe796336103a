namespace BravaTia.BrokerClient.Models.AIProxy.Configuration;

/// <summary>
/// Represents the AI Proxy broker configuration (Endpoints.Aiproxy.config).
/// Contains proxy servers, cloud receivers, and advanced settings for the AI Proxy broker.
/// </summary>
public class AIProxyConfiguration
{
    /// <summary>
    /// List of AI proxy servers this broker is responsible for
    /// </summary>
    public List<ProxyServer> Servers { get; set; } = new();

    /// <summary>
    /// Receivers configured for telemetry delivery only
    /// </summary>
    public List<BrokerHubReceiver> Receivers { get; set; } = new();

    /// <summary>
    /// Advanced settings for the AI Proxy broker, including log levels for the
    /// proxy transaction pipeline (ServiceLogLevel) and the configurator (ConfiguratorLogLevel).
    /// </summary>
    public AdvanceSettings AdvanceSetting { get; set; } = new();
}
