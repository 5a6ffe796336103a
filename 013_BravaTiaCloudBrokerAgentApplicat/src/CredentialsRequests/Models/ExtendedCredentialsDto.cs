namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;

using Domain.Entities;
using Helpers.Extensions.MappingExtension;

public record ExtendedCredentialsDto : CredentialsDto, IMapFrom<Credential>
{
    public int CredentialId { get; set; }
    public ScanStatusDto ScanStatus { get; set; }
    public DateTime? LastSuccessfulRequestTime { get; set; }
    public string? UserName { get; set; }

    public bool IsLogScreenshotEnable { get; set; }

    /// <summary>
    /// Id on the entity becomes CredentialId. Credentials becomes the stored JSON as an ExpandoObject
    /// (empty when no JSON is stored), ready to be converted to the plugin's credential class.
    /// </summary>
    public void MappingFrom(AutoMapper.Profile profile)
    {
        profile.CreateMap<Credential, ExtendedCredentialsDto>()
            .ForMember(x => x.CredentialId, cfg => cfg.MapFrom(x => x.Id))
            .ForMember(x => x.Credentials, x => x.MapFrom(y => ReadStoredCredentials(y.Credentials)));
    }
}
