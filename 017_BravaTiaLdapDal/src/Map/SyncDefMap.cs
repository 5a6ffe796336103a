/*
 * Maps SyncDef to t_sync_def, one sync definition per row. Each row holds the start node, the
 * depths, the group and project naming rules, the scheduling fields and flags, and references to
 * the agent and the domain. Both references are joined into the same select and never cascaded, so
 * loading a definition also loads its agent and domain, while saving it writes neither.
 */
using FluentNHibernate.Mapping;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Dal.Map
{
    public class SyncDefMap : ClassMap<SyncDef>
    {
        public SyncDefMap()
        {
            Table("t_sync_def");
            LazyLoad();
            DynamicUpdate();

            Id(x => x.SyncDefId).GeneratedBy.Native("GEN_T_SYNC_DEF").Column("SyncDefId");

            Map(x => x.Name, "name").Length(100);
            Map(x => x.StartNodePath, "start_node_path").Length(4001);
            // Property and column names differ here and below: ActiveObjectsOnly is stored in
            // bravatia_users_only, ObjectNameAttribute in username_attribute, ObjectSyncDepth in
            // user_sync_depth and ObjectMembershipFilter in user_membership_filter. Renaming a
            // property does not rename its column.
            Map(x => x.ActiveObjectsOnly, "bravatia_users_only");
            Map(x => x.ObjectNameAttribute, "username_attribute").Length(50);
            Map(x => x.RecentSyncUtc, "recent_sync_utc");
            Map(x => x.SyncType, "sync_type");
            Map(x => x.ProjectSyncType, "project_sync_type");
            Map(x => x.Enabled, "enabled");
            Map(x => x.ObjectSyncDepth, "user_sync_depth");
            Map(x => x.GroupSyncDepth, "group_sync_depth");
            Map(x => x.ProjectSyncDepth, "project_sync_depth");
            // Stored as the numeric value of the LdapSyncObjectMembership enum.
            Map(x => x.ObjectMembershipFilter, "user_membership_filter").CustomType<LdapSyncObjectMembership>();
            Map(x => x.FlatFixGroupName, "flat_fix_group_name").Length(100);
            Map(x => x.WrapperFixGroupName, "wrapper_fix_group_name").Length(100);
            Map(x => x.GroupAttribute, "group_attribute");
            Map(x => x.GroupAttributePattern, "group_attribute_pattern").Length(50);
            Map(x => x.CreateGroupFromStartNode, "create_group_from_start_node");
            Map(x => x.CreateProjectFromStartNode, "create_project_from_start_node");
            // ObjectsTypeToSync uses the same ActiveObjectType enum that t_active_users stores in
            // object_type.
            Map(x => x.ObjectsTypeToSync, "objects_type_to_sync").CustomType<ActiveObjectType>();
            Map(x => x.CreatedUtc, "created_utc");
            Map(x => x.SetDefaultGroup, "set_default_group");
            Map(x => x.SetDefaultProject, "set_default_project");
            Map(x => x.DuringReset, "during_reset");
            Map(x => x.ByInterval, "by_interval");
            Map(x => x.StartFrom, "start_from").Length(2);
            Map(x => x.NextRunTime, "next_run_time");
            Map(x => x.UpdateDate, "update_date");
            Map(x => x.SyncCron, "sync_cron").Length(50);
            Map(x => x.SyncNow, "sync_now");
            Map(x => x.AlertEnabled, "alert_enabled");
            // SyncCycleJson and AttributesToSync have no length set, so schema generation uses the
            // dialect's default for their columns.
            Map(x => x.SyncCycleJson, "sync_cycle_json");
            Map(x => x.AttributesToSync, "attributes_to_sync");
            Map(x => x.FlatFixProjectName, "flat_fix_project_name").Length(100);
            Map(x => x.ProjectAttribute, "project_attribute").Length(100);
            Map(x => x.ProjectAttributePattern, "project_attribute_pattern").Length(50);

            References(x => x.Agent)
                .Column("agent_id")
                .Fetch.Join()
                .Not.LazyLoad()
                .Cascade.None();

            References(x => x.Domain)
                .Column("domain_id")
                .Fetch.Join()
                .Not.LazyLoad()
                .Cascade.None();
        }
    }
}
