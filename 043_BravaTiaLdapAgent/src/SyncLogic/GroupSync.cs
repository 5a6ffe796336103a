/*
 * Assigns each entry to its nearest enclosing container during a directory traversal, tracked on a
 * stack. HandleContainerEntry pushes either a new sync entity for a container that qualifies or
 * null for one that does not. PopContainer removes the top when leaving it, and GetGroups reads
 * the top. Stack depth therefore follows nesting depth only if each push is matched by a pop.
 */
using BravaTia.Ldap.LdapConnector.Access;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using static BravaTia.Ldap.Models.Extensions;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Agent.SyncLogic
{
    internal class GroupSync : SimpleSync
    {
        /// <summary>
        /// A null marks a container not synced as a group; it keeps the depth aligned with the tree
        /// and is skipped by GetGroups through AddWrapperOnNull.
        /// </summary>
        protected readonly Stack<LdapSyncEntity?> _groupsStack = new();

        public GroupSync(
            SyncDef def,
            IList<LdapSyncEntityDto> syncEntities,
            LdapService ldapService,
            bool isPreview) :
            base(def, syncEntities, ldapService, isPreview)
        { }

        protected override void PushNullContainer()
        {
            _groupsStack.Push(null);
        }

        protected override void HandleContainerEntry(ILdapObject entry)
        {
            var ldapEntityType = entry.GetLdapEntityType(SyncType, SyncDef);
            var shouldAddContainer = IsAddGroup(SyncType, ldapEntityType, SyncSettings);
            if (shouldAddContainer)
            {
                var newContainer = AddSyncEntity(entry).FirstOrDefault();
                _groupsStack.Push(newContainer);
            }
            else
            {
                PushNullContainer();
                Logger.Debug("Not adding container entry [{0}] of type [{1}] in syncType [{2}] ", entry.Dn, ldapEntityType, SyncType);
            }
        }

        /// <summary>
        /// Example: sync type Users with an entry of type Computer returns false, so a null is
        /// pushed. Group and OrganizationUnit syncs accept only the configured organization-unit
        /// entity type.
        /// </summary>
        private static bool IsAddGroup(LdapCommonSyncType synType, LdapEntityType? entityType, DirectorySyncSettings syncSettings)
        {
            if (synType.HasFlag(LdapCommonSyncType.Group) || synType.HasFlag(LdapCommonSyncType.OrganizationUnit))
            {
                if (entityType == syncSettings.OrganizationUnitLdapEntityType)
                {
                    return true;
                }
            }

            if (synType.HasFlag(LdapCommonSyncType.Users) && entityType == LdapEntityType.User)
            {
                return true;
            }

            if (synType.HasFlag(LdapCommonSyncType.Computers) && entityType == LdapEntityType.Computer)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pops only when the top is null or belongs to this DN, so leaving a non-container entry
        /// leaves the stack unchanged. An empty stack is ignored.
        /// </summary>
        internal override void PopContainer(ILdapObject entry)
        {
            if (_groupsStack.Count <= 0)
            {
                return;
            }
            var container = _groupsStack.Peek();
            if (container?.Entity.LdapUniqueId == entry.Dn || container == null)
            {
                _groupsStack.Pop();
            }
        }

        protected override LdapSyncEntity[] GetGroups(ILdapObject entry)
        {
            // Both branches build a one-element array. The wrapper is used only when the traversal
            // is outside every container.
            var groups = _groupsStack.Count > 0 ? // if container is null take fixed
            new[] { _groupsStack.Peek()! } :
            new[] { _wrapperFixedGroupSyncEntity!};
            groups.AddNullOnEmpty().AddWrapperOnNull(_wrapperFixedGroupSyncEntity);
            return groups;
        }
    }
}
