/*
 * Request to test a directory connection through a given agent. It carries both login, port and
 * SSL fields and client id, secret and tenant fields, with the server type alongside.
 */
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.DTOs.LdapDomains
{
    public class CheckLdapDomainDto
    {
        public CheckLdapDomainDto()
        {
        }

        public int CheckAgentId { get; set; }
        public string DomainName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public int Port { get; set; }
        public bool Ssl { get; set; }
        public LdapServerType Type { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string TenantId { get; set; }
    }
}
