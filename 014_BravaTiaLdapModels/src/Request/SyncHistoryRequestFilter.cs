/*
 * Filter for sync history that holds an optional sync definition id.
 */
namespace BravaTia.Ldap.Models.Request
{
    public class SyncHistoryRequestFilter
    {
        public int? SyncDefId { get; set; }
    }
}
