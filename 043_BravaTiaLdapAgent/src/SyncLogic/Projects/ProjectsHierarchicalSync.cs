/*
 * Hierarchical project sync built on GroupSync. Depth, start-node and sync-type settings come from
 * SyncDef's project fields, with the project sync type converted to the common enum. Every group
 * and entity the base produces passes through EntityTypeUpdater, so anything other than Qubes
 * comes out as a Named Project.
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
    class ProjectsHierarchicalSync : GroupSync
    {
        protected override Func<SyncDef, int> ContainerSyncDepthFunc => (def) => def.ProjectSyncDepth;
        
        protected override Func<SyncDef, char> CreateContainerFromStartNodeFunc => (def) => def.CreateProjectFromStartNode;

        protected override Func<SyncDef, LdapCommonSyncType> SyncTypeFunc => (def) => ((LdapProjectSyncType) def.ProjectSyncType).ToCommonSyncType();

        private EntityTypeUpdater _updater = new EntityTypeUpdater();
        public ProjectsHierarchicalSync(SyncDef def, IList<LdapSyncEntityDto> syncEntities, LdapService ldapService, bool isPreview) : base(def, syncEntities, ldapService, isPreview)
        {
            // Cleared after the base constructor, so whatever the base stored is dropped for
            // projects.
            _wrapperFixedGroupSyncEntity = null;
        }

        protected override LdapSyncEntity[] GetGroups(ILdapObject entry)
        {
            // Null wrapper entries are dropped here. The lazy filter runs twice, once for the loop
            // and once for ToArray, but both times over the same base array, so the retyped
            // objects are the ones returned.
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
