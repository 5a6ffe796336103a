/*
 * Read models for domains. Neither class has a Password or ClientSecret member, so these shapes
 * cannot return secrets. The basic form gives Type as a string.
 */
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.DTOs.LdapDomains
{
    public class GetLdapDomainDto
    {
        public GetLdapDomainDto()
        {
        }

        public int DomainId { get; set; }
        public string UserName { get; set; }
        public string DomainName { get; set; }
        public string Type { get; set; }
        public int Port { get; set; }
        public bool Ssl { get; set; }
    }

    /// <summary>
    /// Extended read model: Type is the raw int here, not a string. It adds agent and sync counts,
    /// client and tenant ids, all attribute names packed in one string, and the latest sync time in
    /// UTC.
    /// </summary>
    public class GetLdapDomainExtendedDto
    {
        public GetLdapDomainExtendedDto()
        {
        }

        public int DomainId { get; set; }
        public string UserName { get; set; }
        public string DomainName { get; set; }
        public int Type { get; set; }
        public int Port { get; set; }
        public bool Ssl { get; set; }
      
        public int AgentCount { get; set; }
        public int SyncCount { get; set; }
        public string ClientId { get; set; }
        public string TenantId { get; set; }
        public string AllPossibleAttributes { get; set; }

        /// <summary>
        /// Null when the domain has never been synced.
        /// </summary>
        public System.DateTime? RecentSyncUtc { get; set; }
    }
}
