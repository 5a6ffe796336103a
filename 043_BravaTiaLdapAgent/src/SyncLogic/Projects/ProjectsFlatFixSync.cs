/*
 * Project flavour of FlatFixSync. The fixed entity name comes from SyncDef.FlatFixProjectName and
 * the depth from ProjectSyncDepth. It declares Named as its entity type and Project as its object
 * type.
 */
using System;
using System.Collections.Generic;
using BravaTia.Ldap.LdapConnector.Access;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.SyncDefinition;
using LdapEntityType = BravaTia.Ldap.Models.Enum.LdapEntityType;
using BravaTiaObjectTypes = BravaTia.Ldap.Models.Enum.BravaTiaObjectTypes;

namespace BravaTia.Ldap.Agent.SyncLogic.Projects
{
    class ProjectsFlatFixSync : FlatFixSync
    {
        protected override string FlatFixEntityName => SyncDef.FlatFixProjectName;

        protected override BravaTiaObjectTypes BravaTiaObjectType => BravaTiaObjectTypes.Project;

        protected override LdapEntityType LdapEntityType => LdapEntityType.Named;

        protected override Func<SyncDef, int> ContainerSyncDepthFunc => (def) => def.ProjectSyncDepth;

        public ProjectsFlatFixSync(SyncDef def, IList<LdapSyncEntityDto> syncEntities, LdapService ldapService, bool isPreview) : base(def, syncEntities, ldapService, isPreview)
        {
            // This runs after the base constructor, so any wrapper the base set up is not kept for
            // projects.
            _wrapperFixedGroupSyncEntity = null;
        }
    }
}
