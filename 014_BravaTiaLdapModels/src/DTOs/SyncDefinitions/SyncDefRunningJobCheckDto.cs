/*
 * Pairs an agent id with a sync definition id; the only constructor requires both values.
 */
namespace BravaTia.Ldap.Models.DTOs.SyncDefinitions
{
    public class SyncDefRunningJobCheckDto
    {
        public int AgentId { get; set; }
        public int SyncDefId { get; set; }

        public SyncDefRunningJobCheckDto(int agentId, int syncDefId)
        {
            AgentId = agentId;
            SyncDefId = syncDefId;
        }
    }
}
