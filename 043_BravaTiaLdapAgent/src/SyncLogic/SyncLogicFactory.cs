/*
 * Picks the sync class for a sync definition from its flag-based sync type, with one factory
 * method for groups and one for projects. Flags are tested in a fixed order and the first match
 * wins, so a definition carrying several flags gets the earliest listed class. Hierarchical types
 * choose a users-only variant when ActiveObjectsOnly is 1. A type matching none of the tested
 * flags yields null, which callers must handle.
 */
using System.Collections.Generic;
using BravaTia.Ldap.LdapConnector.Access;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Agent.SyncLogic
{
    static class SyncLogicFactory
    {
        public static SimpleSync CreateGroupSyncLogic(SyncDef syncDef, IList<LdapSyncEntityDto> currentEntities, LdapService ldapService, bool isPreview)
        {
            var syncType = (LdapSyncType)syncDef.SyncType;

            // Attribute is tested before FlatFix here but after it for projects. A group type with
            // both Attribute and FlatFix yields SimpleSync, while the same project flags yield
            // ProjectsFlatFixSync.
            if (syncType.HasFlag(LdapSyncType.Attribute))
                return new SimpleSync(syncDef, currentEntities, ldapService, isPreview);

            if (syncType.HasFlag(LdapSyncType.FlatFix))
                return new FlatFixSync(syncDef, currentEntities, ldapService, isPreview);
            
            if (syncType.HasFlag(LdapSyncType.FlatHierarchical) ||
                syncType.HasFlag(LdapSyncType.NestedContents) ||
                syncType.HasFlag(LdapSyncType.RolesHierarchical) ||
                syncType.HasFlag(LdapSyncType.PureHierarchical))
            {
                // Only the exact value 1 selects the users-only variant; any other value gets the
                // full GroupSync.
                if (syncDef.ActiveObjectsOnly == 1)
                {
                    return new UsersOnlyGroupSync(syncDef, currentEntities, ldapService, isPreview);
                }

                return new GroupSync(syncDef, currentEntities, ldapService, isPreview);
            }

            // Only an AttributeHierarchical type with none of the flags tested above reaches this
            // check; if any of them is also set, the earlier branch wins.
            if (syncType.HasFlag(LdapSyncType.AttributeHierarchical))
                return new AttributeSync(syncDef, currentEntities, ldapService, isPreview);
            return null;
        }

        public static SimpleSync CreateProjectSyncLogic(SyncDef syncDef, IList<LdapSyncEntityDto> currentEntities, LdapService ldapService, bool isPreview)
        {
            var syncType = (LdapProjectSyncType) syncDef.ProjectSyncType;

            if (syncType.HasFlag(LdapProjectSyncType.FlatFix))
                return new Projects.ProjectsFlatFixSync(syncDef, currentEntities, ldapService, isPreview);

            if (syncType.HasFlag(LdapProjectSyncType.Attribute))
                return new Projects.ProjectsAttributeSync(syncDef, currentEntities, ldapService, isPreview);

            // Unlike for groups, AttributeHierarchical sits among the hierarchical project types
            // and gets a hierarchical class rather than an attribute one.
            if (syncType.HasFlag(LdapProjectSyncType.FlatHierarchical) ||
                syncType.HasFlag(LdapProjectSyncType.NestedContents) ||
                syncType.HasFlag(LdapProjectSyncType.PureHierarchical) ||
                syncType.HasFlag(LdapProjectSyncType.AttributeHierarchical))
            {
                if (syncDef.ActiveObjectsOnly == 1)
                    return new Projects.UsersOnlyProjectSync(syncDef, currentEntities, ldapService, isPreview);

                return new Projects.ProjectsHierarchicalSync(syncDef, currentEntities, ldapService, isPreview);
            }

            return null;
        }
    }
}
