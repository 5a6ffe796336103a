/*
 * Concrete joined-query projection pairing one LDAP entity with a deferred query over sync job
 * records, for paginated entity listings.
 */
using System.Linq;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.DTOs.DbProjections.Base;
using BravaTia.Ldap.Models.LdapModels;

namespace BravaTia.Ldap.Models.DTOs.DbProjections.Entities
{
    public class EntityProjectionForPaginatedRequestDto : BaseProjectionForJoinedDatabaseQuery<LdapEntity, SyncJobData>
    {
        public override LdapEntity QueriedEntity { get; set; }
        public override IQueryable<SyncJobData> RelatedQueriedEntities { get; set; }
    }
}
