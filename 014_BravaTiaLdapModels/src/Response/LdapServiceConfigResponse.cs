/*
 * ErrorResponse that returns an LdapServiceConfig in Config.
 */
using BravaTia.Ldap.Models.Config;

namespace BravaTia.Ldap.Models.Response
{
    public class LdapServiceConfigResponse : ErrorResponse
    {
        public LdapServiceConfig Config { get; set; }
    }
}
