/*
 * Group sync that takes containers only from the groups attached to each LDAP element. GetGroups
 * filters an element's groups by depth, entity type and whether they have groups of their own.
 * Each remaining group becomes a sync entity through AddSyncEntity and is remembered by DN so
 * later elements share it. When no group remains, or the entry is not an LdapElement, the base
 * class's fixed wrapper group is returned instead.
 */
using System.Collections.Generic;
using System.Linq;
using BravaTia.Ldap.LdapConnector.Access;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Agent.SyncLogic
{
    class UsersOnlyGroupSync : SimpleSync
    {
        /// <summary>
        /// Holds the sync entities created so far, keyed by DN regardless of case, so "OU=Sales"
        /// and "ou=sales" share one entry. It lives as long as the instance and is only touched
        /// under lock(this).
        /// </summary>
        private readonly Dictionary<string, LdapSyncEntity> _groups = new Dictionary<string, LdapSyncEntity>(System.StringComparer.OrdinalIgnoreCase);

        public UsersOnlyGroupSync(SyncDef def, IList<LdapSyncEntityDto> ldapSyncEntities, LdapService ldapService, bool isPreview) : base(def, ldapSyncEntities, ldapService, isPreview)
        {
        }

        protected override LdapSyncEntity[] GetGroups(ILdapObject entry)
        {
            if (entry is LdapElement elem)
            {
                // A depth of zero lets every non-null group through the depth check,
                // before the later filters run. The element itself, which a Google OU start node
                // puts among its groups, is never its own container.
                var groupSyncEntities = elem.Groups
                    .Where(g => g != null && (g.Depth <= ContainerSyncDepth || ContainerSyncDepth == 0))
                    .Where(g => IsAddGroup(SyncType, g.GetLdapEntityType(SyncType, SyncDef), SyncSettings))
                    .Where(g => g != elem && (g.Groups?.Count > 0 || CreateContainerFromStartNode == '1'))
                    .Select(
                        gr =>
                        {
                            // The lookup and the insert form one step under the lock, so when
                            // GetGroups runs on several threads a DN that is already stored is
                            // never added again.
                            lock (this)
                            {
                                if (_groups.ContainsKey(gr.Dn))
                                {
                                    return _groups[gr.Dn];
                                }

                                var addedEntities = AddSyncEntity(gr);
                                var res = addedEntities.FirstOrDefault();
                                // A null first result is not cached, so the same DN is tried again
                                // for the next element and is dropped by the null filter each time
                                // it stays null.
                                if (res != null)
                                {
                                    _groups[gr.Dn] = res;
                                }

                                return res;
                            }
                        })
                    .Where(g => g != null)
                    .ToArray();

                // The fallback keeps every element attached to at least the wrapper entity, which
                // is null when a subclass cleared it.
                return groupSyncEntities.Length == 0 ? new LdapSyncEntity[] {_wrapperFixedGroupSyncEntity} : groupSyncEntities;
            }
            return new LdapSyncEntity[] {_wrapperFixedGroupSyncEntity};
        }

        /// <summary>
        /// Returns true if any branch the sync type enables matches the entity type. The
        /// hierarchical bits accept the configured organization-unit type, Attribute accepts
        /// Attribute, and FlatFix accepts FlatFix. Example: FlatHierarchical|Attribute with an
        /// Attribute entity gives true at the latest through the second check.
        /// </summary>
        private static bool IsAddGroup(LdapCommonSyncType synType, LdapEntityType? entityType, DirectorySyncSettings syncSettings)
        {
            var isGroup = false;
            // PureHierarchical, or any one of the other hierarchical bits, is enough.
            if (synType.HasFlag(LdapCommonSyncType.PureHierarchical) || (synType & (LdapCommonSyncType.AttributeHierarchical | 
                LdapCommonSyncType.RolesHierarchical | LdapCommonSyncType.FlatHierarchical | 
                LdapCommonSyncType.NestedContents)) != 0)
            {
                if (!isGroup)
                    isGroup = entityType == syncSettings.OrganizationUnitLdapEntityType;
            }

            if (synType.HasFlag(LdapCommonSyncType.Attribute))
            {
                if (!isGroup)
                    isGroup = entityType == LdapEntityType.Attribute;
            }

            if (synType.HasFlag(LdapCommonSyncType.FlatFix))
            {
                isGroup = isGroup || entityType == LdapEntityType.FlatFix;
            }

            return isGroup;
        }
    }
}
