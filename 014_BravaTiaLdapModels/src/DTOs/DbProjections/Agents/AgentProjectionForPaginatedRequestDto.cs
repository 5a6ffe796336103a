/*
 * Concrete joined-query projection pairing one agent configuration with a deferred query over
 * related sync definitions, used for paginated agent results.
 */
using System.Linq;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.DTOs.DbProjections.Base;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Models.DTOs.DbProjections.Agents
{
    public class AgentProjectionForPaginatedRequestDto : BaseProjectionForJoinedDatabaseQuery<LdapAgentConfig, SyncDef>
    {
        public override LdapAgentConfig QueriedEntity { get; set; }
        public override IQueryable<SyncDef> RelatedQueriedEntities { get; set; }
    }
}
