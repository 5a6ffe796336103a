/*
 * Pairs a parent entry's DN with the id of a sync definition.
 */
namespace BravaTia.Ldap.Models.Class
{
    public class RelatedSyncEntity
    {
        public string ParentEntityDn { get; set; }
        public int SyncDefId { get; set; }
    }
}
