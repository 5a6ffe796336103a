/*
 * Input for creating a domain: server type, directory login, port and SSL, and client id, secret
 * and tenant fields.
 */
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.DTOs.LdapDomains
{
    public class CreateLdapDomainDto
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DomainName { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string TenantId { get; set; }
        public LdapServerType Type { get; set; }
        public int Port { get; set; }
        public bool Ssl { get; set; }
    }
}
