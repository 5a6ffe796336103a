using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.DTOs.DbProjections.SyncJobs;
using BravaTia.Ldap.Models.DTOs.SyncHistory;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Request;


namespace BravaTia.Ldap.Models.Interface.Dal
{
    /// <summary>
    /// Data-access contract for sync jobs and their history rows. Jobs are keyed by an int id,
    /// while history details are looked up by a long job id.
    /// </summary>
    public interface IDalSyncJob
    {
        /// <summary>
        /// Perform a partial update
        /// </summary>
        /// <param name="job"></param>
        /// <returns></returns>
        Task SaveJobAsync(SyncJobData job);
        /// <summary>
        /// Creates a new Job in the DB
        /// </summary>
        /// <param name="job"></param>
        /// <returns></returns>
        Task<int> AddNewJobAsync(SyncJobData job);
        /// <summary>
        /// Creates a new SyncJobHistory in the DB.
        /// </summary>
        /// <param name="job"></param>
        /// <returns></returns>
        Task AddJobHistory(SyncJobData job);
        /// <summary>
        /// Retrieves a list of sync jobs stored in the database.
        /// </summary>
        /// <returns>List of sync jobs</returns>
        Task<IList<SyncJobData>> GetJobsAsync(int jobId);
        /// <summary>
        /// Deletes the jobs in the given list.
        /// </summary>
        /// <param name="deleteList"></param>
        /// <returns></returns>
        Task DeleteJobsAsync(List<int> deleteList);
        /// <summary>
        /// Delete an existing sync job by it's ID
        /// </summary>
        /// <param name="jobId"></param>
        /// <returns></returns>
        Task DeleteJobByIdAsync(int jobId);
        /// <summary>
        /// Retrieves job from DB by a given ID.   
        /// </summary>
        /// <param name="jobId"></param>
        /// <returns></returns>
        Task<SyncJobData> GetJobByIdAsync(int jobId = 0);
        /// <summary>
        /// Retrieves a list of jobs with a given status
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        Task<IList<SyncJobData>> GetJobsByStatus(SyncJobStatus status);
        /// <summary>
        /// Retrieves all jobs that created before given ahead of time
        ///  Retrieved values: 1) Last saved Job in FailedTask
        ///                    2) In Progress and no difference between start and last save times
        ///                    3) NotRespondingAgent status
        /// </summary>
        /// <param name="expHours"></param>
        /// <returns></returns>
        Task<IList<SyncJobData>> GetExpiredJobsAsync(int expHours);
        /// <summary>
        /// Gets all sync jobs from db.
        /// </summary>
        /// <returns></returns>
        Task<IList<SyncJobProjectionDto>> GetAllJobsForFailedSyncCleanupAsync(IMapper mapper);
        /// <summary>
        /// Delete a specific sync job. 
        /// </summary>
        /// <param name="job"></param>
        /// <returns></returns>
        Task DeleteJobAsync(SyncJobData job);
        /// <summary>
        /// Delete jobs that behind this syncDefId
        /// </summary>
        /// <param name="syncDefId"></param>
        /// <returns></returns>
        Task DeleteJobsBySyncDefId(int syncDefId);
        /// <summary>
        /// Gets the optional created job from db.
        /// </summary>
        /// <param name="syncDefId"></param>
        /// <returns></returns>
        Task<SyncJobData> GetJobBySyncDefId(int syncDefId);
        /// <summary>
        /// Gets all the syncdef and  optional created job from database
        /// </summary>
        /// <param name="syncDefIds"></param>
        /// <returns></returns>
        Task<IList<SyncJobProjectionDto>> GetJobsForSyncDefList(List<int> syncDefIds, IMapper mapper);
        /// <summary>
        /// Get the corresponding job of given entity
        /// </summary>
        /// <param name="entityId"></param>
        /// <returns></returns>
        Task<SyncJobData> GetJobByEntityId(int entityId);
        /// <summary>
        /// Get jobs created for a specific SyncDef
        /// </summary>
        /// <param name="syncDefId"></param>
        /// <returns></returns>
        Task<IList<SyncJobData>> GetJobsBySyncDef(int syncDefId);
        /// <summary>
        /// Retrieves all UI job requests to a certain agent ordered by descending.
        /// </summary>
        /// <returns>List of jobs</returns>
        Task<IList<SyncJobData>> GetSyncNowJobsForAgent(int agentId);
        /// <summary>
        /// get last job history for selected syncs
        /// </summary>
        /// <param name="syncIds"></param>
        /// <returns></returns>
        Task<IList<SyncJobHistory>> GetLastSyncJobHistoryForSyncs(IList<int> syncIds);
        /// <summary>
        /// get last job history for selected syncs without selected job history
        /// </summary>
        /// <param name="syncIds"></param>
        /// <returns></returns>
        Task<IList<SyncJobHistory>> GetLastSyncJobHistoryForSyncExceptThisJob(int syncId, int jobId);
        /// <summary>
        /// Gets job history for sync history endpoint
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        Task<PaginatedList<SyncJobHistoryDto>> GetJobsForSyncHistory(SyncHistoryRequestFilter filter, PaginatedRequestParameters parameters);
        /// <summary>
        /// Gets full job history for export
        /// </summary>
        /// <returns></returns>
        Task<IList<SyncJobHistoryDto>> GetFullSyncJobHistory();
        /// <summary>
        /// Gets job history stages by jobId
        /// </summary>
        /// <returns></returns>
        Task<List<SyncJobHistoryStageDto>> GetSyncHistoryDetailsByJobId(long jobId);

    }
}
