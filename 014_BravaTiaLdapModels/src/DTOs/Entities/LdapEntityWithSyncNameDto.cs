/*
 * Flat view of a synced LDAP entity with its last sync name, status and date.
 */
using System;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.DTOs.Entities
{
    public class LdapEntityWithSyncNameDto
    {
        public LdapEntityWithSyncNameDto()
        {
        }

        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Nullable, so an entity without a recorded job can report no status.
        /// </summary>
        public SyncJobStatus? SyncJobStatus { get; set; }
        public string LastSyncName { get; set; }
        public string LdapUniqueId { get; set; }
        public string EntityType { get; set; }
        public string BravatiaObjectType { get; set; }
        /// <summary>
        /// Null when the entity is not linked to an object; LastSyncDate, by contrast, is never
        /// null.
        /// </summary>
        public int? BravatiaObjectId { get; set; }
        public DateTime LastSyncDate { get; set; }
        public bool ShouldBeSync { get; set; }
        public DateTime? WhenChanged { get; set; }
    }
}
