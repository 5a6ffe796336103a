using AutoMapper;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.DTOs.Configs;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;

namespace BravaTia.Ldap.Models.DTOs.Mappings
{
    /// <summary>
    /// The LDAP Service's configuration saves: the general and DB settings onto the service config
    /// (member by member, by name) and the notification settings onto their stored form.
    /// </summary>
    public class LdapServiceConfigMapping : Profile
    {
        public LdapServiceConfigMapping()
        {
            CreateMap<LdapServiceGeneralConfigDto, LdapServiceConfig>();
            CreateMap<LdapServiceDbConfigDto, LdapServiceConfig>();
            CreateMap<NotificationsConfigDto, NotificationConfig>();
        }
    }
}
