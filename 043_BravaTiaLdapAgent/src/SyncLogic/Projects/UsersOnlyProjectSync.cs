/*
 * Users-only variant of the hierarchical project sync. It uses the same project settings and
 * entity retyping as ProjectsHierarchicalSync, with UsersOnlyGroupSync's container selection
 * underneath. Each group and handled entity passes through EntityTypeUpdater, so results other
 * than Qubes become Named Project entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BravaTia.Ldap.LdapConnector.Access;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Agent.SyncLogic.Projects
{
    class UsersOnlyProjectSync : UsersOnlyGroupSync
    {
        protected override Func<SyncDef, int> ContainerSyncDepthFunc => (def) => def.ProjectSyncDepth;

        protected override Func<SyncDef, char> CreateContainerFromStartNodeFunc => (def) => def.CreateProjectFromStartNode;

        protected override Func<SyncDef, LdapCommonSyncType> SyncTypeFunc => (def) => ((LdapProjectSyncType) def.ProjectSyncType).ToCommonSyncType();

        private EntityTypeUpdater _updater = new EntityTypeUpdater();
        public UsersOnlyProjectSync(SyncDef def, IList<LdapSyncEntityDto> syncEntities, LdapService ldapService, bool isPreview) : base(def, syncEntities, ldapService, isPreview)
        {
            // With the wrapper null, the base GetGroups fallback becomes a one-element array
            // holding null.
            _wrapperFixedGroupSyncEntity = null;
        }

        protected override LdapSyncEntity[] GetGroups(ILdapObject entry)
        {
            // That lone null is removed here, so an element with no matching groups yields an
            // empty array instead of a wrapper entry.
            var groups = base.GetGroups(entry).Where(x => x != null);
            foreach (var group in groups)
            {
                _updater.Update(group.Entity);
            }

            return groups.ToArray();
        }

        protected override LdapEntity HandleEntity(ILdapObject entry)
        {
            var entity = base.HandleEntity(entry);
            _updater.Update(entity);
            return entity;
        }
    }
}
