using BravaTia.BrokerClient.Models.CloudBrokerAgent.SpecificConfiguration;
using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models.SaaSPlatformsInformation;

/// <summary>
/// Configured broker agent.
/// </summary>
public class AvailableConfiguredSaaSCredentials
{
    /// <summary>
    /// Credential id.
    /// </summary>
    public string? CredentialId { get; set; } = null;
    /// <summary>
    /// SaaS platform vendor.
    /// </summary>
    public string? Vendor { get; set; } = null;
    /// <summary>
    /// SaaS platform plugin.
    /// </summary>
    public string? Plugin { get; set; } = null;
    /// <summary>
    /// SaaS platform plugin name.
    /// </summary>
    public string? PluginName { get; set; } = null;
    /// <summary>
    /// SaaS platform description.
    /// </summary>
    public string? Description { get; set; }
    /// <summary>
    /// SaaS platform hostname.
    /// </summary>
    public string? HostName { get; set; } = null;
    /// <summary>
    /// Action the broker may take on this credential.
    /// </summary>
    public BrokerActionOption ActionAvailable { get; set; }
    /// <summary>
    /// Vendor-specific settings; null when none are configured.
    /// </summary>
    public BrokerSpecificConfiguration? BrokerSpecificConfiguration { get; set; }
}
