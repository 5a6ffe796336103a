namespace BravaTia.BrokerClient.Models.CloudBrokerAgent.Configuration;

/// <summary>
/// Advanced settings for the broker
/// </summary>
public class BrokerConfigAdvanceSetting
{
    /// <summary>
    /// Log levels are held as plain strings, not enums.
    /// </summary>
    public string ServiceLogLevel { get; set; }

    public string ConfiguratorLogLevel { get; set; }
}
