/*
 * Reports a failed job by agent, job id, sync name and error text. ToString labels SyncDefName as
 * SyncName.
 */
namespace BravaTia.Ldap.Models.Request
{
    public class FailJobRequest
    {
        public int AgentId { get; set; }

        public int JobId { get; set; }

        public string SyncDefName { get; set; }

        public string ErrorMessage { get; set; }

        public override string ToString()
        {
            return $"AgentId={AgentId}, JobId={JobId}, SyncName={SyncDefName}, ErrorMessage={ErrorMessage}";
        }
    }
}
