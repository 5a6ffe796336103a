using System;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Agent.Models
{
    /// <summary>
    /// A sync job as the agent keeps it in its cache: the job data plus the scheduler job it runs as.
    /// </summary>
    [Serializable]
    public class SyncJobDataExt : SyncJobData
    {
        public SyncDef SyncDefinition { get; set; }
        public string JobName { get; set; }
        public bool IsSyncNowJob { get; set; }
    }
}
