/*
 * A SyncJobHistory entry extended with the sync definition's name.
 */
namespace BravaTia.Ldap.Models.Class
{
    public class SyncJobHistoryDetailed : SyncJobHistory
    {
        public string SyncName { get; set; }
    }
}
