/*
 * Project flavour of AttributeSync. The attribute list and pattern and the container depth all
 * come from the project side of SyncDef. It declares Named as its LDAP entity type and Project as
 * its object type.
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
    public class ProjectsAttributeSync : AttributeSync
    {
        protected override string LdapAttributes => SyncDef.ProjectAttribute;

        protected override string LdapAttributePattern => SyncDef.ProjectAttributePattern;

        protected override BravaTiaObjectTypes BravaTiaObjectType => BravaTiaObjectTypes.Project;

        protected override LdapEntityType LdapEntityType => LdapEntityType.Named;

        protected override Func<SyncDef, int> ContainerSyncDepthFunc => (def) => def.ProjectSyncDepth;

        public ProjectsAttributeSync(SyncDef def, IList<LdapSyncEntityDto> syncEntities, LdapService ldapService, bool isPreview) : base(def, syncEntities, ldapService, isPreview)
        {
            // This runs after the base constructor, so any wrapper the base stored here is
            // discarded for project syncs.
            _wrapperFixedGroupSyncEntity = null;
        }
    }
}
