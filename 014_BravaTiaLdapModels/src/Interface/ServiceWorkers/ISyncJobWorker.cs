/*
 * Declares asynchronous sync job operations: saving a SyncJobData, updating a job's status by
 * plain int values, deleting a failed job from a FailJobRequest, checking whether any job runs,
 * stopping a sync, and reading sync history paged, in full or for one job.
 */
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    public interface ISyncJobWorker
    {
        Task<BaseResponse> SaveSyncJob(SyncJobData job);
        /// <summary>
        /// Both the job and its status are passed as plain ints, not as typed values.
        /// </summary>
        Task<BaseResponse> UpdateJobStatusAsync(int jobId, int jobStatus);
        Task<BaseResponse> DeleteFailedSyncJob(FailJobRequest request);
        Task<bool> IsSyncJobRunningAsync();
        /// <summary>
        /// Takes a sync id, not a job id.
        /// </summary>
        Task<ErrorResponse> StopSync(int syncId);
        /// <summary>
        /// For sync history
        /// </summary>
        /// <returns></returns>
        Task<SyncHistoryResponse> GetPaginatedSyncHistory(SyncHistoryRequestFilter filter, PaginatedRequestParameters parameters);
        /// <summary>
        /// For sync history export
        /// </summary>
        /// <returns></returns>
        Task<SyncHistoryResponse> GetFullSyncHistory();
        /// <summary>
        /// For sync history details
        /// </summary>
        /// <returns></returns>
        Task<SyncHistoryDetailsResponse> GetSyncHistoryDetailsByJobId(long jobId);

    }
}
