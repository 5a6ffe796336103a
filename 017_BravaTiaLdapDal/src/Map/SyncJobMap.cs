/*
 * Maps SyncJobData to t_sync_jobs with Fluent NHibernate, using lazy proxies and dynamic updates,
 * and joins each job's sync definition into the same query.
 */
using FluentNHibernate.Mapping;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using System.Linq;

namespace BravaTia.Ldap.Dal.Map
{
    public class SyncJobMap : ClassMap<SyncJobData>
    {
        public SyncJobMap()
        {
            Table("t_sync_jobs");
            LazyLoad();
            DynamicUpdate();

            Id(x => x.JobId).GeneratedBy.Native("GEN_T_SYNC_JOBS").Column("JobId");
            Map(x => x.AgentId).Column("agent_id");
            // Stored through the SyncJobStatus enum type, as in the history table.
            Map(x => x.Status).Column("job_status").CustomType<SyncJobStatus>();
            Map(x => x.JobStartDate).Column("job_start_date");
            Map(x => x.JobUpdateDate).Column("job_update_date");
            Map(x => x.JobFinishDate).Column("job_finish_date");
            Map(x => x.TotalChunksFromAgent).Column("total_chunks");
            // A length above 4000 makes NHibernate choose an unbounded text column on SQL Server
            // instead of nvarchar(4000).
            Map(x => x.StructureResult).Length(4001).Column("structure_result");
            Map(x => x.CycleNumber).Column("cycle_number");
            Map(x => x.LdapServiceIp).Column("ldap_service_ip").Length(50);
            Map(x => x.EntityId).Column("entity_id");
            Map(x => x.EntityLdapUniqueId).Length(4001).Column("entity_ldap_unique_id");

            // Loads the definition eagerly by join; saves and deletes on a job never cascade to
            // it.
            References(x => x.SyncDefData).Column("sync_def_id").Fetch.Join().Not.LazyLoad().Cascade.None();
        }
    }
}
