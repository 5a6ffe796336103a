using BravaTia.Ldap.Models.Response;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    /// <summary>
    /// Sync-now requests. The GUI creates them and agents pick them up.
    /// </summary>
    public interface ISyncNowWorker
    {
        /// <summary>
        /// Retrieves sync-now jobs for a requesting agent.
        /// </summary>
        /// <param name="agentId"></param>
        /// <returns></returns>
        Task<SyncNowJobsResponse> GetSyncNowJobsForAgent(int agentId);

        /// <summary>
        /// Perform sync-now request for a single syncDef,
        ///     requested from the LDAP portal GUI
        /// </summary>
        /// <param name="syncDefId"></param>
        /// <returns></returns>
        Task<ErrorResponse> SyncNowForSyncDef(int syncDefId);
        /// <summary>
        /// Perform sync-now request for a single entity,
        ///     requested from the LDAP portal GUI
        /// </summary>
        /// <param name="entityId"></param>
        /// <returns></returns>
        Task<ErrorResponse> SyncNowForEntity(int entityId);
    }
}
