/*
 * Concrete joined-query projection pairing one LDAP domain with a deferred query over its related
 * sync definitions, for paginated domain listings.
 */
using System.Linq;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.DTOs.DbProjections.Base;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Models.DTOs.DbProjections.Domains
{
    public class DomainProjectionForPaginatedRequestDto : BaseProjectionForJoinedDatabaseQuery<LdapDomain, SyncDef>
    {
        public override LdapDomain QueriedEntity { get; set; }
        public override IQueryable<SyncDef> RelatedQueriedEntities { get; set; }
    }
}
