using System.Collections.Generic;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.DTOs.LdapDomains;
using BravaTia.Ldap.Models.Pagination;

namespace BravaTia.Ldap.Models.Response
{
    /// <summary>
    /// Adds usage counts for agents and syncs to a domain.
    /// </summary>
    public class LdapDomainExtended
    {
        public LdapDomain Domain { get; set; }

        /// <summary>
        /// How many LDAP agents using this domain
        /// </summary>
        public int AgentsCount { get; set; }

        /// <summary>
        /// How many Syncs using this domain
        /// </summary>
        public int SyncCount { get; set; }

        public string AllPossibleAttributes { get; set; }
    }

    /// <summary>
    /// Domains come as a full list or as a single page.
    /// </summary>
    public class LdapDomainResponse : ErrorResponse
    {
        public ICollection<GetLdapDomainExtendedDto> DomainList { get; set; }

        public PaginatedList<GetLdapDomainExtendedDto> PaginatedDomainList { get; set; }
    }
}
