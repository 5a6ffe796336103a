/*
 * Maps a security on/off flag and a URL onto AuthSettings through AutoMapper.
 */
using AutoMapper;
using BravaTia.CloudBrokerAgent.Application.Common.Models;
using BravaTia.CloudBrokerAgent.Helpers.Extensions;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Models;

public record SystemConfigDto : MappingExtension.IMapTo<AuthSettings>
{
    public bool EnableSecurity { get; set; }
    public string SecurityUrl { get; set; } = null!;
    
    public void MappingTo(Profile profile)
    {
        // SecurityUrl feeds Authority because the names differ. Other members rely on AutoMapper's
        // same-name matching.
        profile.CreateMap<SystemConfigDto, AuthSettings>()
            .ForMember(x => x.Authority, cfg => cfg.MapFrom(x => x.SecurityUrl));
    }
}
