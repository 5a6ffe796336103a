/*
 * Maps sync definitions to t_sync_def and joins each row to its agent and domain rows, so a loaded
 * definition arrives with both filled in. Scalar properties map to named columns, enums go through
 * custom types, and updates send only changed columns.
 */
using FluentNHibernate.Mapping;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Service.MariaDb.Domain.MsSql
{
    public class SyncDefMap : ClassMap<SyncDefTransfer>
    {
        public SyncDefMap()
        {
            Table("t_sync_def");
            LazyLoad();
            DynamicUpdate();

            Id(x => x.SyncDefId).GeneratedBy.Native("GEN_T_SYNC_DEF").Column("SyncDefId");

            Map(x => x.Name, "name").Length(100);
            Map(x => x.StartNodePath, "start_node_path").Length(4001);
            // Several property names differ from their columns here and below (users only,
            // username attribute, user sync depth); renaming a column means changing the string,
            // not the property.
            Map(x => x.ActiveObjectsOnly, "bravatia_users_only");
            Map(x => x.ObjectNameAttribute, "username_attribute").Length(50);
            Map(x => x.RecentSyncUtc, "recent_sync_utc");
            Map(x => x.SyncType, "sync_type");
            Map(x => x.Enabled, "enabled");
            Map(x => x.ObjectSyncDepth, "user_sync_depth");
            Map(x => x.GroupSyncDepth, "group_sync_depth");
            // Custom enum types store the enum's numeric value rather than its name.
            Map(x => x.ObjectMembershipFilter, "user_membership_filter").CustomType<LdapSyncObjectMembership>();
            Map(x => x.FlatFixGroupName, "flat_fix_group_name").Length(100);
            Map(x => x.GroupAttribute, "group_attribute");
            Map(x => x.GroupAttributePattern, "group_attribute_pattern").Length(50);
            Map(x => x.CreateGroupFromStartNode, "create_group_from_start_node");
            Map(x => x.ObjectsTypeToSync, "objects_type_to_sync").CustomType<ActiveObjectType>();
            Map(x => x.CreatedUtc, "created_utc");
            Map(x => x.SetDefaultGroup, "set_default_group");
            Map(x => x.DuringReset, "during_reset");
            Map(x => x.ByInterval, "by_interval");
            Map(x => x.StartFrom, "start_from").Length(2);
            Map(x => x.NextRunTime, "next_run_time");
            Map(x => x.UpdateDate, "update_date");
            Map(x => x.SyncCron, "sync_cron").Length(50);
            Map(x => x.SyncNow, "sync_now");
            Map(x => x.AlertEnabled, "alert_enabled");
            Map(x => x.SyncCycleJson, "sync_cycle_json");

            // Agent and domain are fetched in the same query by outer join and are never proxied.
            // Cascade.None means saving or deleting a definition leaves those rows untouched.
            References(x => x.Agent).Column("agent_id").Fetch.Join().Not.LazyLoad().Cascade.None();
            References(x => x.Domain).Column("domain_id").Fetch.Join().Not.LazyLoad().Cascade.None();
        }
    }
}
