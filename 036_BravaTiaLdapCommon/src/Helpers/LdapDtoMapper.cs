/*
 * Copies scanned LdapEntity and LdapSyncEntity objects into their DTO forms field by field; the
 * sync-entity overload maps its Entity with the entity overload and calls itself for the parent.
 */
using BravaTia.Ldap.Models.LdapModels;

namespace BravaTia.Ldap.Common.Helpers
{
    /// <summary>Flat transfer copies of scanned entities and relations.</summary>
    public class LdapDtoMapper
    {
        public LdapEntityDto Map(LdapEntity entity)
        {
            // Null in gives null out, which is also what ends the parent recursion at the root.
            if (entity == null) return null;
            return new LdapEntityDto
            {
                Id = entity.Id,
                Name = entity.Name,
                LdapUniqueId = entity.LdapUniqueId,
                EntityType = entity.EntityType,
                BravatiaObjectType = entity.BravatiaObjectType,
                BravatiaObjectId = entity.BravatiaObjectId,
                LastSyncDate = entity.LastSyncDate,
                ShouldBeSync = entity.ShouldBeSync,
                WhenChanged = entity.WhenChanged,
                LastSyncId = entity.LastSyncId
            };
        }

        /// <summary>The parent relation is copied with it, up to the root.</summary>
        public LdapSyncEntityDto Map(LdapSyncEntity syncEntity)
        {
            if (syncEntity == null) return null;
            return new LdapSyncEntityDto
            {
                Path = syncEntity.Path,
                Parent = Map(syncEntity.ParentLdapSyncEntity),
                Entity = Map(syncEntity.Entity),
                ShouldBeSync = syncEntity.ShouldBeSync == '1',
                LastSyncDate = syncEntity.LastSyncDate
            };
        }
    }
}
