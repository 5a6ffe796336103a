/*
 * Final state of a sync history entry: executing (0), completed, failed or stopped.
 */
namespace BravaTia.Ldap.Models.Enum
{
    public enum SyncHistoryFinalStatus
    {
        Executing  = 0,
        Completed = 1,
        Failed = 2,
        Stopped = 3
    }
}
