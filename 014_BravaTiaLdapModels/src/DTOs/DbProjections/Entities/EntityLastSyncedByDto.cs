/*
 * Links an entity id to the date and name of its latest sync.
 */
using System;

namespace BravaTia.Ldap.Models.DTOs.DbProjections.Entities
{
    public class EntityLastSyncedByDto
    {
        public int EntityId { get; set; }
        public DateTime LastSyncDate { get; set; }
        public string SyncName { get; set; }
    }
}
