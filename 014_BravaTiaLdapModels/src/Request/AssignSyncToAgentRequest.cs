/*
 * Request pairing the sync IDs in SyncList with one agent, AgentId.
 */
using System.Collections.Generic;

namespace BravaTia.Ldap.Models.Request
{
    public class AssignSyncToAgentRequest
    {
        public List<int> SyncList { get; set; }
        public int AgentId { get; set; }

        /// <summary>
        /// For example, SyncList [3, 7] with AgentId 2 gives "Sync list: 3,7; agent ID = 2".
        /// </summary>
        public override string ToString()
        {
            var syncs = string.Join(",", SyncList);
            return $"Sync list: {syncs}; agent ID = {AgentId}";
        }
    }
}
