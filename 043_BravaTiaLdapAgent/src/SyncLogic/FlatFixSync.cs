/*
 * Puts every entry into one virtual group named by SyncDef.FlatFixGroupName. The group is created
 * under the wrapper fixed group on the first GetGroups call and then returned for every later
 * entry.
 */
using BravaTia.Ldap.LdapConnector.Access;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Agent.SyncLogic
{
    internal class FlatFixSync : SimpleSync
    {
        protected virtual string FlatFixEntityName => SyncDef.FlatFixGroupName;
        protected virtual BravaTiaObjectTypes BravaTiaObjectType => BravaTiaObjectTypes.Group;
        protected virtual LdapEntityType LdapEntityType => LdapEntityType.GroupOfNames;

        /// <summary>
        /// The single group's sync entity; it stays null until the first GetGroups call.
        /// </summary>
        private LdapSyncEntity? _fixedGroup;

        public FlatFixSync(
            SyncDef def,
            IList<LdapSyncEntityDto> syncEntities,
            LdapService ldapService,
            bool isPreview) :
            base(def, syncEntities, ldapService, isPreview)
        {
            Logger.Debug("FlatFixSync with entity name [{0}], entity type [{1}] created for syncDef [{2},{3}] ",
                FlatFixEntityName, BravaTiaObjectType, SyncDef.SyncDefId, SyncDef.Name);
        }

        protected override LdapSyncEntity[] GetGroups(ILdapObject entry)
        {
            if (_fixedGroup == null)
            {
                SetupVirtualFixedGroup();
            }
            return new[] { _fixedGroup! };
        }

        /// <summary>
        /// CreateVirtualGroupEntity receives the wrapper as parent. The entity's types are then
        /// overridden by this class's virtual properties, and the entity is registered in Entities
        /// under the fixed name, so setup must run only once.
        /// </summary>
        private void SetupVirtualFixedGroup()
        {
            var (entity, syncEntity) = CreateVirtualGroupEntity(FlatFixEntityName, _wrapperFixedGroupSyncEntity);

            entity.BravatiaObjectType = BravaTiaObjectType;
            entity.EntityType = LdapEntityType;
            Entities.Add(FlatFixEntityName, entity);

            _fixedGroup = syncEntity;
        }
    }
}
