/*
 * State of one sync job: job and agent ids, the attached sync definition, a SyncJobStatus,
 * timestamps, chunk counters, a cycle number and the LDAP service address. It derives from
 * BaseResponse, so a job can be used wherever a BaseResponse is expected.
 */
using System;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Models.Class
{    [Serializable]
    public class SyncJobData : BaseResponse
    {
        public virtual int JobId { get; set; }
        public virtual SyncDef SyncDefData { get; set; }
        /// <summary>
        /// Reads the id through SyncDefData and reports 0 when no sync definition is attached.
        /// </summary>
        public virtual int SyncDefId => SyncDefData?.SyncDefId ?? 0;
        public virtual int AgentId { get; set; }
        public virtual SyncJobStatus Status { get; set; }
        /// <summary>
        /// This date and JobUpdateDate both start at the UTC time at which the object is
        /// constructed.
        /// </summary>
        public virtual DateTime JobStartDate { get; set; } = DateTime.UtcNow;
        public virtual DateTime JobUpdateDate { get; set; } = DateTime.UtcNow;
        public virtual DateTime? JobFinishDate { get; set; }
        /// <summary>
        /// A JobId of 0 counts as new.
        /// </summary>
        public virtual bool IsNew => JobId == 0;
        public virtual string StructureResult { get; set; }
        public virtual int TotalChunksFromAgent { get; set; }
        public virtual int TotalChunksToJalderen { get; set; }
        /// <summary>
        /// Cycles are counted from 1.
        /// </summary>
        public virtual int CycleNumber { get; set; } = 1;
        public virtual string LdapServiceIp { get; set; }
        public virtual int EntityId { get; set; }
        public virtual string EntityLdapUniqueId { get; set; }


        public override string ToString()
        {
            // TotalChunksFromAgent is printed under the label TotalChunks. StructureResult,
            // CycleNumber and the entity fields are not printed.
            return $"JobId={JobId}, SyncDefId={SyncDefId}, AgentId={AgentId}, Status={Status}, JobStartDate={JobStartDate}, " +
                   $"JobUpdateDate={JobUpdateDate}, JobFinishDate={JobFinishDate}, TotalChunks={TotalChunksFromAgent}, " +
                   $"TotalChunksToJalderen={TotalChunksToJalderen}, LdapServiceIp={LdapServiceIp}";
        }
    }
}
