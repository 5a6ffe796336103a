/*
 * Lists the agent ids to delete, whether their syncs are deleted too (true by default), and a new
 * agent id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BravaTia.Ldap.Models.Request
{
    public class DeleteAgentsRequest
    {
        public List<int> Agents { get; set; }

        public bool DeleteSyncs { get; set; } = true;

        public int NewAgentId { get; set; }

        public override string ToString()
        {
            // Ids are joined with commas, and a null Agents list makes the join throw.
            return $"agents: {String.Join(",", Agents)}, DeleteSyncs={DeleteSyncs}, NewAgentId={NewAgentId}";
        }
    }
}
