/*
 * Retypes any LDAP entity that is not Qubes as a Named entity with the Project object type; Qubes
 * entities pass through unchanged.
 */
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.LdapModels;

namespace BravaTia.Ldap.Agent.SyncLogic.Projects
{
    public class EntityTypeUpdater
    {
        public void Update(LdapEntity entity)
        {
            if (entity.EntityType != LdapEntityType.Qubes)
            {
                entity.EntityType = LdapEntityType.Named;
                entity.BravatiaObjectType = BravaTiaObjectTypes.Project;
            }
        }
    }
}
