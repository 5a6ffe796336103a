/*
 * Shapes a stored Credential for return to a caller. AutoMapper copies the row, renames its Id,
 * and reads back the stored credential text. It also derives three capability flags from the
 * credential's plugin type through PluginOptionAttribute.
 */
using AutoMapper;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.MappingExtension;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
public record ExternalCredentialsDto : CredentialsDto, IMapFrom<Credential>
{
    public int CredentialId { get; set; }
    public bool IsProtectedCredentialStore { get; set; }
    public bool SSOAvailable { get; set; }
    public ScanStatusDto? ScanStatus { get; set; }
    public DateTime? LastSuccessfulRequestTime { get; set; }
    public string? UserName { get; set; }
    public bool IsLogScreenshotEnable { get; set; }
    /// <summary>
    /// Starts as an empty instance, so a mapped or newly built DTO holds a non-null value here
    /// unless a caller replaces it.
    /// </summary>
    public SSODorpDownDto SSODorpDownDto { get; set; } = new();
    public bool IsAccountUrl { get; set; }

    public void MappingFrom(Profile profile)
    {
        // Each flag casts the entity's numeric PluginType to the plugins' PluginType enum before
        // asking PluginOptionAttribute. Members with no ForMember here, such as UserName or
        // ScanStatus, are left to AutoMapper's same-name matching.
        profile.CreateMap<Credential, ExternalCredentialsDto>()
                    .ForMember(x => x.CredentialId, cfg => cfg.MapFrom(x => x.Id))
                    // read back as the JSON object an update sends, as ExtendedCredentialsDto reads it
                    .ForMember(x => x.Credentials, x => x.MapFrom(y => ReadStoredCredentials(y.Credentials)))
                    .ForMember(x => x.IsProtectedCredentialStore, cfg => cfg.MapFrom(x => PluginOptionAttribute.IsProtectedCredentialAvailable((Plugins.BaseModels.Enums.PluginType)x.PluginType)))
                    .ForMember(x => x.SSOAvailable, cfg => cfg.MapFrom(x => PluginOptionAttribute.IsSSOAvailable((Plugins.BaseModels.Enums.PluginType)x.PluginType)))
                    .ForMember(x => x.IsAccountUrl, cfg => cfg.MapFrom(x => PluginOptionAttribute.IsAccountUrlAvailable((Plugins.BaseModels.Enums.PluginType)x.PluginType)));
    }
}
