/*
 * Maps SyncJobHistory to t_sync_job_history with Fluent NHibernate, using lazy proxies and dynamic
 * updates that write only changed columns.
 */
using FluentNHibernate.Mapping;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Dal.Map
{
    public class SyncJobHistoryMap : ClassMap<SyncJobHistory>
    {
        public SyncJobHistoryMap()
        {
            Table("t_sync_job_history");
            LazyLoad();
            DynamicUpdate();

            // Native lets the dialect use identity or the named sequence or generator.
            Id(x => x.Id).GeneratedBy.Native("GEN_T_SYNC_JOB_HISTORY").Column("Id");
            Map(x => x.JobId).Column("job_id");
            
            Map(x => x.SyncDefId).Column("sync_def_id");
            // Stored through the SyncJobStatus enum type.
            Map(x => x.Status).Column("job_status").CustomType<SyncJobStatus>();
            Map(x => x.UpdateDate).Column("update_date");
            
            Map(x => x.ErrorMessage).Column("error_message");
            
        }
    }
}
