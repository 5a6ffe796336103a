using System.Collections.Generic;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Pagination;

namespace BravaTia.Ldap.Models.Response
{
    /// <summary>
    /// Agents come as a plain list or as a page, depending on the call.
    /// </summary>
    public class AgentsResponse : ErrorResponse
    {
        public IList<LdapAgentConfig> Agents { get; set; }

        public PaginatedList<LdapAgentConfig> PaginatedAgents { get; set; }
    }

    /// <summary>
    /// Groups the syncs of one agent by id and name.
    /// </summary>
    public class AgentsSyncs
    {
        /// <summary>
        /// LDAP agent Id
        /// </summary>
        public int AgentId { get; set; }

        /// <summary>
        /// Sync ID and name
        /// </summary>
        public Dictionary<int, string> Syncs { get; set; }

        ///<summary>
        /// Indicates in Sync is in process or not
        ///</summary>
        public bool InProcess { get; set; }
    }
}
