/*
 * Receives sync job reports from agents: status saves, sync-now job lookups and failure reports,
 * each passed to a worker. Before the job worker sees a status save, a missing job id may first be
 * filled in from the data layer.
 */
using Microsoft.AspNetCore.Mvc;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Service.Authorization;

namespace BravaTia.Ldap.Service.Controllers.AgentApi;

[LdapServiceAuthorization]
public class AgentSyncJobController : BaseController
{
    private readonly ISyncJobWorker _syncJobWorker;
    private readonly ISyncNowWorker _syncNowWorker;
    private readonly IDalSyncJob _dalSyncJob;

    public AgentSyncJobController(ISyncJobWorker syncJobWorker, ISyncNowWorker syncNowWorker, IDalSyncJob dalSyncJob)
    {
        _syncJobWorker = syncJobWorker;
        _syncNowWorker = syncNowWorker;
        _dalSyncJob = dalSyncJob;
    }

    /// <summary>
    /// Saves the synchronize job status.
    /// </summary>
    /// <param name="syncData">The synchronize data.</param>

    [HttpPost]
    [Route("api/agent/syncJob")]
    public async Task<BaseResponse> SaveSyncJobStatus(SyncJobData syncData)
    {
        // A JobId of 0 is filled from the job found for the sync definition; for example, JobId 0
        // with SyncDefId 7 becomes JobId 42 if job 42 is returned for definition 7.
        if (syncData.JobId == 0)
        {
            var job = await _dalSyncJob.GetJobBySyncDefId(syncData.SyncDefId);
            // When no job is found, JobId stays 0 and the data is saved unchanged.
            if (job != null)
                syncData.JobId = job.JobId;
        }

        return await _syncJobWorker.SaveSyncJob(syncData);
        
    }

    /// <summary>
    /// Gets the synchronize now jobs.
    /// </summary>
    /// <param name="agentId">The agent id to get jobs for.</param>
    [HttpGet]
    [Route("api/agent/{agentId:int}/syncJob/syncNow")]
    public async Task<SyncNowJobsResponse> GetSyncNowJobs(int agentId) =>
        await _syncNowWorker.GetSyncNowJobsForAgent(agentId);

    /// <summary>
    /// Handles the failed sync job.
    /// </summary>
    /// <param name="request">The request.</param>
    [HttpPost]
    [Route("api/agent/syncJob/fail")]
    public async Task<BaseResponse> HandleFailedSyncJob(FailJobRequest request) =>
        await _syncJobWorker.DeleteFailedSyncJob(request);
}
