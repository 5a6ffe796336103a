/*
 * An AutoMapper profile that converts LDAP domain entities to response DTOs and request DTOs to
 * entities. The read maps flatten nested domain data and turn the char flag LdapOverSsl into a
 * bool Ssl, and the create and check maps turn that bool back into '1' or '0'. The update map
 * merges partial input over existing values. In it, MappedDtoStringMemberValue keeps stored
 * strings when the input is empty and blanks the credential fields that the chosen server type
 * does not use. The paginated map computes per-domain counts by filtering related rows on
 * DomainId.
 */
using System.Linq;
using AutoMapper;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.DTOs.DbProjections.Domains;
using BravaTia.Ldap.Models.DTOs.LdapDomains;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Response;

namespace BravaTia.Ldap.Models.DTOs.Mappings;

public class LdapDomainMapping: Profile
{
    public LdapDomainMapping()
    {
        // Ssl is true only when LdapOverSsl is exactly '1', so any other char, such as '0' or a
        // blank, reads as false.
        CreateMap<LdapDomainExtended, GetLdapDomainExtendedDto>()
            .ForMember(dest => dest.Type, opt => opt.MapFrom(src => src.Domain.Type))
            .ForMember(dest => dest.AgentCount, opt => opt.MapFrom(src => src.AgentsCount))
            .ForMember(dest => dest.SyncCount, opt => opt.MapFrom(src => src.SyncCount))
            .ForMember(dest => dest.DomainId, opt => opt.MapFrom(src => src.Domain.DomainId))
            .ForMember(dest => dest.DomainName, opt => opt.MapFrom(src => src.Domain.DomainName))
            .ForMember(dest => dest.Port, opt => opt.MapFrom(src => src.Domain.Port))
            .ForMember(dest => dest.Ssl, opt => opt.MapFrom(src => src.Domain.LdapOverSsl == '1'))
            .ForMember(dest => dest.UserName, opt => opt.MapFrom(src => src.Domain.UserName))
            .ForMember(dest => dest.ClientId, opt => opt.MapFrom(src => src.Domain.ClientId))
            .ForMember(dest => dest.TenantId, opt => opt.MapFrom(src => src.Domain.TenantId));   
  
        CreateMap<LdapDomain, GetLdapDomainDto>()
            .ForMember(dest => dest.Ssl, opt => opt.MapFrom(src => src.LdapOverSsl == '1'));
        
        // Ssl is a plain bool here, so every created domain gets either '1' or '0'.
        CreateMap<CreateLdapDomainDto, LdapDomain>()
            .ForMember(dest => dest.LdapOverSsl, opt => opt.MapFrom(src => src.Ssl ? '1' : '0'));

        
        // The (src, dest) resolvers read the destination's current value, so mapping onto a loaded
        // LdapDomain keeps its stored strings when the input is null or empty. When Type is null,
        // UserName and Password are kept, because null is not AzureAd. ClientId, ClientSecret and
        // TenantId are blanked in that case, because null also matches "is not AzureAd and not
        // Okta".
        CreateMap<UpdateLdapDomainDto, LdapDomain>()
            .ForMember(dest => dest.LdapOverSsl, opt =>
            {
                // Without this precondition a null Ssl would fall through to '0' and switch SSL
                // off. With it, the stored flag stays unchanged.
                opt.PreCondition(src => src.Ssl != null);
                opt.MapFrom(src => src.Ssl == true ? '1' : '0');
            })
            .ForMember(dest => dest.UserName, opt => opt.MapFrom((src, dest) =>
                MappedDtoStringMemberValue(src.UserName!, dest.UserName, src.Type == LdapServerType.AzureAd)))
            .ForMember(dest => dest.Password, opt => opt.MapFrom((src, dest) =>
                MappedDtoStringMemberValue(src.Password!, dest.Password, src.Type == LdapServerType.AzureAd)))
            .ForMember(dest => dest.DomainName, opt => opt.Condition(src => !string.IsNullOrEmpty(src.DomainName)))
            .ForMember(dest => dest.Type, opt => opt.Condition(src => src.Type is not null))
            .ForMember(dest => dest.Port, opt => opt.Condition(src => src.Port is not null))
            .ForMember(dest => dest.Ssl, opt => opt.Condition(src => src.Ssl is not null))
            .ForMember(dest => dest.ClientId, opt => opt.MapFrom((src, dest) =>
                MappedDtoStringMemberValue(src.ClientId!, dest.ClientId, src.Type is not LdapServerType.AzureAd and not LdapServerType.Okta)))
            .ForMember(dest => dest.ClientSecret, opt => opt.MapFrom((src, dest) =>
                MappedDtoStringMemberValue(src.ClientSecret!, dest.ClientSecret, src.Type is not LdapServerType.AzureAd and not LdapServerType.Okta)))
            .ForMember(dest => dest.TenantId, opt => opt.MapFrom((src, dest) =>
                MappedDtoStringMemberValue(src.TenantId!, dest.TenantId, src.Type is not LdapServerType.AzureAd)));

        // Azure AD and Okta checks send empty UserName and Password, and every other type sends
        // empty ClientId, ClientSecret and TenantId. Unlike the update map, Okta keeps TenantId
        // here.
        CreateMap<CheckLdapDomainDto, CheckLdapDomain>()
            .ForMember(dest => dest.LdapOverSsl, opt => opt.MapFrom(src => src.Ssl ? '1' : '0'))
            .ForMember(dest => dest.UserName, opt => opt.MapFrom(src => src.Type == LdapServerType.AzureAd || src.Type == LdapServerType.Okta? "" : src.UserName))
            .ForMember(dest => dest.Password, opt => opt.MapFrom(src => src.Type == LdapServerType.AzureAd || src.Type == LdapServerType.Okta ? "" : src.Password))
            .ForMember(dest => dest.ClientId, opt => opt.MapFrom(src => src.Type != LdapServerType.AzureAd && src.Type != LdapServerType.Okta ? "" : src.ClientId))
            .ForMember(dest => dest.ClientSecret, opt => opt.MapFrom(src => src.Type != LdapServerType.AzureAd && src.Type != LdapServerType.Okta ? "" : src.ClientSecret))
            .ForMember(dest => dest.TenantId, opt => opt.MapFrom(src => src.Type != LdapServerType.AzureAd && src.Type != LdapServerType.Okta ? "" : src.TenantId));
        
        // Each count uses only related rows whose Domain.DomainId equals the queried domain's id.
        // AgentCount applies Distinct, so two syncs from one agent count as one agent, while
        // SyncCount counts both rows.
        CreateMap<DomainProjectionForPaginatedRequestDto, GetLdapDomainExtendedDto>()
            .ForMember(dest => dest.DomainId, opt => opt.MapFrom(src => src.QueriedEntity.DomainId))
            .ForMember(dest => dest.DomainName, opt => opt.MapFrom(src => src.QueriedEntity.DomainName))
            .ForMember(dest => dest.Port, opt => opt.MapFrom(src => src.QueriedEntity.Port))
            .ForMember(dest => dest.Ssl, opt => opt.MapFrom(src => src.QueriedEntity.LdapOverSsl == '1'))
            .ForMember(dest => dest.Type, opt => opt.MapFrom(src => (int?)src.QueriedEntity.Type))
            .ForMember(dest => dest.UserName, opt => opt.MapFrom(src => src.QueriedEntity.UserName))
            .ForMember(dest => dest.SyncCount, opt => opt.MapFrom(src => src.RelatedQueriedEntities.Count(s => src.QueriedEntity.DomainId == s.Domain.DomainId)))
            .ForMember(dest => dest.RecentSyncUtc, opt => opt.MapFrom(src => src.RelatedQueriedEntities.Where(s => src.QueriedEntity.DomainId == s.Domain.DomainId).Max(s => s.RecentSyncUtc)))
            .ForMember(dest => dest.AgentCount, opt =>
                            opt.MapFrom(src => src.RelatedQueriedEntities
                                .Where(s => src.QueriedEntity.DomainId == s.Domain.DomainId)
                                .Select(s => s.Agent)
                                .Distinct()
                                .Count()));
    }

    /// <summary>
    /// Worked cases: with the flag false, changed "" and original "admin" gives "admin", and
    /// changed "bob" gives "bob". With the flag true, the result is "" whatever the inputs are. A
    /// null changedValue is treated the same as an empty one.
    /// </summary>
    public string MappedDtoStringMemberValue(string changedValue, string originalValue, bool shouldReturnEmptyString)
    {
        if (shouldReturnEmptyString is false)
            return !string.IsNullOrEmpty(changedValue) ? changedValue : originalValue;
        return "";
    }
}
