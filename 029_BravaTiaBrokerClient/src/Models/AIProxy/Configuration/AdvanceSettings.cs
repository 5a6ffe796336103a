namespace BravaTia.BrokerClient.Models.AIProxy.Configuration;

/// <summary>
/// Advanced settings for the AI Proxy broker.
/// Controls log verbosity for both the proxy transaction pipeline and the configurator service.
/// </summary>
public class AdvanceSettings
{
    /// <summary>
    /// Log level governing the proxy transaction pipeline and all AI Proxy* services
    /// (AIProxyEntryPoint, AIProxyBrokerService, AIProxyBrokerFileWatcher, etc.).
    /// Valid values: "Off", "Error", "Warning", "Info", "Verbose/Debug".
    /// </summary>
    public string ServiceLogLevel { get; set; } = string.Empty;

    /// <summary>
    /// Log level governing the AiProxyConfigurator background service only.
    /// Valid values: "Off", "Error", "Warning", "Info", "Verbose/Debug".
    /// </summary>
    public string ConfiguratorLogLevel { get; set; } = string.Empty;
}
