/*
 * Maps a Credential entity into a UI-facing record through AutoMapper, renaming Id to
 * CredentialId, while members with matching names map by convention.
 */
using AutoMapper;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.MappingExtension;

namespace CloudBrokerAgentUI.Core.Models;

public record ExternalCredentialsDto : CredentialsDto, IMapFrom<Credential>
{
    [System.Text.Json.Serialization.JsonPropertyName("credentialId")]
    public int CredentialId { get; set; }

    public bool IsProtectedCredentialStore { get; set; }

    public ScanStatusDto? ScanStatus { get; set; }

    public DateTime? LastSuccessfulRequestTime { get; set; }

    public string? UserName { get; set; }

    public bool IsLogScreenshotEnable { get; set; }

    public void MappingFrom(Profile profile)
    {
        // Credentials is mapped from string.Empty, so the entity's stored value is never copied
        // into this DTO.
        profile.CreateMap<Credential, ExternalCredentialsDto>()
            .ForMember((x) => x.CredentialId, cfg => { cfg.MapFrom(x => x.Id); })
            .ForMember((x) => x.Credentials, cfg => { cfg.MapFrom(x => string.Empty); });
    }
}
