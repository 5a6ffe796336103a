/*
 * Credential record satisfying ICredential and marked as mappable from any ICredential; it bundles
 * the plugin instance with its settings, customer, switches, SSO data and sample rates. The
 * constructor makes SSO and both option objects non-null, while the other reference properties
 * stay null until a mapping or initializer sets them.
 */
namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;

using BrokerClient.Models.CloudBrokerAgent.SpecificConfiguration;
using Domain.ValueObjects;
using Helpers.Extensions.MappingExtension;
using Plugins.BaseModels.Enums;
using Plugins.BaseModels.Interfaces;
using Plugins.BaseModels.Settings;

public record CredentialsConvertedDto : ICredential, IMapFrom<ICredential>
{
    /// <summary>
    /// Required and init-only, so every object initializer must set it and it cannot change
    /// afterwards.
    /// </summary>
    public required IPlugin Plugin { get; init; }
    public PluginType PluginType { get; set; }
    public int CredentialId { get; set; }
    public PluginsSettings PluginsSettings { get; set; }
    public Plugins.BaseModels.Models.CustomerInfo Customer { get; set; }
    public bool IsEnabled { get; set; }
    public bool LACEnabled { get; set; }
    public bool LocalStorageEnabled { get; set; }
    public string SSO { get; set; }
    public string ServiceId { get; set; }
    public bool IsSync { get; set; }
    public SampleRateOptions SampleRateOptions { get; set; }
    public bool SSOAvailable { get; set; }
    public bool IsProtectedCredentialStore { get; set; }
    public SSODorpDownDto SSODorpDownDto { get; set; }

    public bool IsAccountUrl { get; set; }

    public BrokerSpecificConfiguration? BrokerSpecificConfiguration { get; set; }

    public CredentialsConvertedDto()
    {
        SSO = string.Empty; 
        SampleRateOptions = new SampleRateOptions();
        SSODorpDownDto = new SSODorpDownDto();
    }
}
