/*
 * Maps a Credential into a details DTO whose Credentials text is the decrypted protected data,
 * read as UTF-8.
 */
using AutoMapper;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Helpers.Utils;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.MappingExtension;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
public record PluginCredentialDetailsDto : CredentialsDto, IMapFrom<Credential>
{
    public int Id { get; set; }
    public string? Customer { get; set; }
    public string? ServerName { get; set; }

    public void MappingFrom(Profile profile)
    {
        // A null ProtectedData yields an empty string with no decryption call. Id and ServerName
        // are filled by AutoMapper's same-name matching.
        profile.CreateMap<Credential, PluginCredentialDetailsDto>()
            .ForMember(x => x.Customer, cfg => cfg.MapFrom(x => x.Customer))
            .ForMember(x => x.Credentials, cfg => cfg.MapFrom(x => x.ProtectedData == null ? string.Empty :
            System.Text.Encoding.UTF8.GetString(CredentialEncryptionModel.DecryptData(x.ProtectedData))));
    }
}
