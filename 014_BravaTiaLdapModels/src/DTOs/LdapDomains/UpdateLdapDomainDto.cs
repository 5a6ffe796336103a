/*
 * Update request for a domain identified by DomainId. Type, Port and Ssl are nullable, so an unset
 * value can be told apart from 0 or false, while null strings also signal that no value was sent.
 */
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.DTOs.LdapDomains
{
    public class UpdateLdapDomainDto
    {
        public UpdateLdapDomainDto()
        {
        }

        public int DomainId { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DomainName { get; set; }
        public LdapServerType? Type { get; set; }
        public int? Port { get; set; }
        public bool? Ssl { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string TenantId { get; set; }
    }
}
