/*
 * Handles the life of an agent's sync job: saving progress, failing, stopping, and reading
 * history. SaveSyncJob stores the incoming job in _job and validates it. It then either inserts a
 * new job or checks chunk counts and updates an existing one. After that, for JobCreated status,
 * it clears data left by earlier failed runs. The failure and stop paths write history where they
 * do, delete the job row, and notify on failure. Each public method catches exceptions and reports
 * them on a response object instead of throwing.
 */
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Service.Workers
{
    public class SyncJobWorker : BaseWorker, ISyncJobWorker
    {
        private readonly IDalSyncJob _dalSyncJob;
        private readonly IDalAgent _dalAgent;
        private readonly IDalSyncDef _dalSyncDef;
        private readonly IDalScanResult _dalScanResult;
        private readonly IDalEntity _dalEntity;
        private readonly IConfigWorker _configWorker;
        private readonly INotificationWorker _notificationWorker;
        /// <summary>
        /// Set by SaveSyncJob on entry and read by the parameterless helpers IsValidJobAsync,
        /// CreateNewJobAsync and ValidateUncompletedJobAsync, so they only work inside a
        /// SaveSyncJob call.
        /// </summary>
        private SyncJobData _job;
        /// <summary>
        /// Created once in the constructor and never reset. SaveSyncJob returns this same object on
        /// every call, so values set earlier, such as NewObjectId or ErrorType, remain on it. The
        /// other public methods build their own response.
        /// </summary>
        private readonly BaseResponse _response;

        public SyncJobWorker(ILogger<SyncJobWorker> logger, ILdapServiceAppConfig appConfig, IDalSyncJob dalSyncJob, IDalAgent dalAgent, IDalSyncDef dalSyncDef, 
                             IDalScanResult dalScanResult, IDalEntity dalEntity, IConfigWorker configWorker, INotificationWorker notificationWorker) 
            : base(logger, appConfig)
        {
            _dalSyncJob = dalSyncJob;
            _dalAgent = dalAgent;
            _dalSyncDef = dalSyncDef;
            _dalScanResult = dalScanResult;
            _dalEntity = dalEntity;
            _configWorker = configWorker;
            _notificationWorker = notificationWorker;
            _response = new BaseResponse();
        }

        public async Task<BaseResponse> SaveSyncJob(SyncJobData job)
        {
            _job = job;
            try
            {
                Logger.LogDebug($"SaveSyncJob. {job}");

                // False only for a not-yet-activated agent, which returns the response without an
                // error. Every other validation failure throws and is reported by the catch below.
                if (!await IsValidJobAsync())
                {
                    return _response;
                }
                if (_job.IsNew)
                {
                    // A new job is inserted only when the sync definition has no job yet. If one
                    // exists, nothing is saved and the response carries no new object ID.
                    var jobData = await _dalSyncJob.GetJobBySyncDefId(_job.SyncDefId);
                    if (jobData == null)
                    {
                        await CreateNewJobAsync();
                        // Must follow CreateNewJobAsync. That call sets status JobCreated, which
                        // enables the cleanup, and the new JobId, which the cleanup excludes from
                        // its failed-history lookup.
                        await ProceedWrongDataRemained(_job); 
                        Logger.LogDebug($"SaveSyncJob: new job {_job.JobId} created. Job data => {_job}");
                    }
                }
                else
                {
                    // Throws when chunks are missing, so SaveJobAsync below is skipped and the
                    // catch reports the error.
                    await ValidateUncompletedJobAsync();
                    await _dalSyncJob.SaveJobAsync(_job);
                    await ProceedWrongDataRemained(_job);
                    Logger.LogDebug($"SaveSyncJob: job data => {_job}");
                }
            }
            catch (Exception ex)
            {
                WriteErrorResponse(_response, ex, $"SaveSyncJob error. Job data:{_job}");
            }

            return _response;
        }

        private async Task ProceedWrongDataRemained (SyncJobData job)
        {
            // Only JobCreated jobs are cleaned. Each step has its own try, so a failure is logged
            // as a warning and neither the other step nor the caller's result is affected.
            if (job.Status == SyncJobStatus.JobCreated)
            {
                try
                {
                    await HandlePreviousFailedIfNeed(job);
                }
                catch (Exception ex)
                {
                    Logger.LogWarning(ex, "Warning while trying HandlePreviousFailed synchronization");
                }
                try
                {
                    // Entities with a null JalderenObjId are removed only when neither the DS connector
                    // nor SaaS mode is on.
                    if (!AppConfig.UseDsConnector && !AppConfig.SaasMode)
                    {
                        await DeleteEntityWithNullJalderenObjId(job);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogWarning(ex, "Warning while trying DeleteEntityWithNullJalderenObjId for synchronization");
                }
            }
        }

        private async Task HandlePreviousFailedIfNeed(SyncJobData job)
        {
            var syncDefId = job.SyncDefId;
            var lastSyncJobHistoryEntries = await _dalSyncJob.GetLastSyncJobHistoryForSyncExceptThisJob(syncDefId, job.JobId);
            // Any failed entry among the returned history entries for this sync definition, other
            // than this job, causes all entities and relations synced under that definition to be
            // deleted before the new run fills them.
            if (lastSyncJobHistoryEntries.Any(h => h.SyncDefId == syncDefId && h.Status == SyncJobStatus.JobFailed))
            {
                Logger.LogInformation("Defined previously failed job for this sync, will try to delete related entities and relations (DeleteEntitiesSyncEntitiesBySyncDef)");
                await _dalEntity.DeleteEntitiesSyncEntitiesBySyncDef(syncDefId);
                Logger.LogInformation("DeleteEntitiesSyncEntitiesBySyncDef finished");
            }
        }

        private async Task DeleteEntityWithNullJalderenObjId(SyncJobData job)
        {
            var syncDefId = job.SyncDefId;
            await _dalEntity.DeleteEntityWithNullJalderenObjIdBySyncDef(syncDefId);
        }

        public async Task<BaseResponse> UpdateJobStatusAsync(int jobId, int jobStatus)
        {
            var response = new BaseResponse();

            try
            {
                Logger.LogDebug($"UpdateJobStatusAsync. jobId={jobId}, jobStatus={jobStatus}");

                var job = await _dalSyncJob.GetJobByIdAsync(jobId);
                if (job == null)
                {
                    throw new Exception($"Can't get job {jobId} from DB");
                }

                // Checked against the enum's defined values after the job was loaded. For example,
                // jobStatus 999 throws "Wrong job status" and nothing is saved.
                if (!Enum.IsDefined(typeof(SyncJobStatus), jobStatus))
                {
                    throw new Exception("Wrong job status");
                }

                job.Status = (SyncJobStatus) jobStatus;
                await _dalSyncJob.SaveJobAsync(job);

                // A failed status is saved first, then the job row is deleted and a notification
                // is sent. Any other valid status only updates the row.
                if (jobStatus == (int)SyncJobStatus.JobFailed)
                {
                    await _dalSyncJob.DeleteJobByIdAsync(jobId);
                    Logger.LogInformation($"DeleteJobsAsync: job {jobId} was deleted as job status was {(int)SyncJobStatus.JobFailed}.");
                    await _notificationWorker.SendFailedJobNotification(job);
                }
            }
            catch (Exception ex)
            {
                WriteErrorResponse(response, ex, $"UpdateJobStatusAsync error. jobId={jobId}, jobStatus={jobStatus}");
            }

            return response;
        }

        public async Task<BaseResponse> DeleteFailedSyncJob(FailJobRequest request)
        {
            // Logged at error level before any check, so invalid requests are logged as well. The
            // same text later becomes the job's ErrorMessage.
            var errorMessage = $"SaveFailedSyncJob: {request}";
            Logger.LogError(errorMessage);

            var response = new BaseResponse();

            try
            {
                if (request == null || request.JobId <= 0)
                {
                    throw new Exception("Wrong job ID information");
                }

                var job = await _dalSyncJob.GetJobByIdAsync(request.JobId);
                if (job == null)
                {
                    throw new Exception("Job is not exists in DB");
                }

                // The job must belong to the agent in the request. A mismatch throws before
                // anything is written.
                if (job.AgentId != request.AgentId)
                {
                    throw new Exception("Wrong agent ID");
                }

                job.Status = SyncJobStatus.JobFailed;
                job.ErrorMessage = errorMessage;
                // History is written before the row is deleted, so the failure stays recorded. The
                // notification comes last, so if it fails the error is reported after the job is
                // already gone.
                await _dalSyncJob.AddJobHistory(job);

                await _dalSyncJob.DeleteJobByIdAsync(request.JobId);
                await _notificationWorker.SendFailedJobNotification(job);
            }
            catch (Exception ex)
            {
                WriteErrorResponse(response, ex, $"SaveFailedSyncJob error: request={request}");
            }

            return response;
        }

        private async Task CreateNewJobAsync()
        {
            // The start time (UTC now) and JobCreated status replace whatever values the caller
            // sent.
            _job.JobStartDate = DateTime.UtcNow;
            _job.Status = SyncJobStatus.JobCreated;
            
            // The ID from the insert goes both to the caller, through NewObjectId, and into _job,
            // which the cleanup step uses next.
            _response.NewObjectId = await _dalSyncJob.AddNewJobAsync(_job);
            _job.JobId = _response.NewObjectId.Value;
            
        }

        private async Task<bool> IsValidJobAsync()
        {
            var agent = await _dalAgent.GetAgentAsync(_job.AgentId);
            if (agent == null)
            {
                throw new Exception($"Validate job error. Agent {_job.AgentId} is not exists");
            }

            if (agent.Status == AgentStatus.AgentDisabled)
            {
                throw new Exception($"Validate job error. Agent {_job.AgentId} is disabled");
            }

            if (agent.Status == AgentStatus.AgentNotActivated)
            {
                return false;
            }

            var isSyncDefExists = _dalSyncDef.Any(d => d.SyncDefId == _job.SyncDefId);
            if (!isSyncDefExists)
            {
                throw new Exception($"Validate job error. SyncDef {_job.SyncDefId} is not exists");
            }

            // An existing job must already be stored. Its stored JobStartDate replaces the
            // incoming value, so the later save keeps the original start time.
            if (!_job.IsNew)
            {
                var jobData = await _dalSyncJob.GetJobByIdAsync(_job.JobId);
                if (jobData == null)
                {
                    throw new Exception($"Validate job error. Job {_job.JobId} is not exists in DB");
                }

                _job.JobStartDate = jobData.JobStartDate;
            }

            return true;
        }

        private async Task ValidateUncompletedJobAsync()
        {
            // Only jobs reported with CreateJobForFailed status are checked for missing chunks.
            if (_job.Status != SyncJobStatus.CreateJobForFailed)
            {
                return;
            }

            try
            {
                var actualNumberOfChunks = await _dalScanResult.GetScanResultChunksNumberAsync(_job.JobId);

                // For example, the agent reports 10 chunks and 7 are stored, giving the message
                // "Total chunks:10, received chunks:7". ErrorType is set to BadRequest before any
                // throw, so the response keeps it. Equal or higher stored counts pass.
                if (_job.TotalChunksFromAgent > actualNumberOfChunks)
                {
                    _response.ErrorType = ResponseErrorType.BadRequest;
                    var message = $"Total chunks:{_job.TotalChunksFromAgent}, received chunks:{actualNumberOfChunks}";
                    // Before cycle 2, the shortfall only rejects this save. In cycle 2, the job is
                    // recorded as failed and a notification is sent. Its scan results and job row
                    // are then deleted, and the same error is thrown.
                    if (_job.CycleNumber != 2)
                    {
                        throw new Exception(message);
                    }
                    else
                    {
                        var errorMessage = message + ". This is already 2nd cycle. All job's data will be deleted.";
                        // A minimal record with the job ID, failed status, message and sync
                        // definition ID is built for the history entry and the notification.
                        var jobData = new SyncJobData
                        {
                            JobId = _job.JobId,
                            Status = SyncJobStatus.JobFailed,
                            ErrorMessage = errorMessage,
                            SyncDefData = new Models.SyncDefinition.SyncDef
                            {
                                SyncDefId = _job.SyncDefId
                            }
                        };
                        await _dalSyncJob.AddJobHistory(jobData);
                        await _notificationWorker.SendFailedJobNotification(jobData);

                        await _dalScanResult.DeleteScanResultByJobIdAsync(_job.JobId);
                        await _dalSyncJob.DeleteJobByIdAsync(_job.JobId);
                        throw new Exception(errorMessage);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, $"ValidateUncompletedJobAsync error. Job data => {_job}");
                // Rethrown after logging so that SaveSyncJob skips the save and reports the error.
                throw;
            }
        }

        public async Task<bool> IsSyncJobRunningAsync()
        {
            // True when GetJobsAsync(0) returns any job at all.
            var jobs = await _dalSyncJob.GetJobsAsync(0);
            return jobs.Count != 0;
        }

        public async Task<ErrorResponse> StopSync(int syncId)
        {
            var response = new ErrorResponse();
            try
            {
                Logger.LogDebug($"StopSync: syncId={syncId}");

                // If no job exists for this sync definition, the next line throws and the catch
                // returns an error response.
                var job = await _dalSyncJob.GetJobBySyncDefId(syncId);

                job.Status = SyncJobStatus.JobStopped;
                // The stopped status goes to history before the row is deleted, so the stop stays
                // recorded.
                await _dalSyncJob.AddJobHistory(job);
                Logger.LogInformation($"Updated job status to {nameof(SyncJobStatus.JobStopped)} for syncID={syncId} and jobID={job.JobId}");

                await _dalSyncJob.DeleteJobByIdAsync(job.JobId);
                Logger.LogInformation($"Sync stopped successfully for syncID={syncId} and jobID={job.JobId}");
            }
            catch (Exception ex)
            {
                CreateErrorResponse(response, ex, $"StopSync error. syncId={syncId}", "Error in stop sync");
            }

            return response;
        }

        public async Task<SyncHistoryResponse> GetPaginatedSyncHistory(Models.Request.SyncHistoryRequestFilter filter, Models.Pagination.PaginatedRequestParameters parameters)
        {
            Logger.LogDebug($"GetPaginatedSyncHistory started, filter={filter}");
            var response = new SyncHistoryResponse();
            try
            {
                // The history reads only wrap data-layer calls. Any exception leaves the result
                // unset and becomes an error on the returned response.
                response.PaginatedSyncHistory = await _dalSyncJob.GetJobsForSyncHistory(filter, parameters);
            }
            catch (Exception e)
            {
                CreateErrorResponse(response, e, $"GetPaginatedSyncHistory error. Filter={filter}", "Error getting sync history");
            }
            return response;
        }

        public async Task<SyncHistoryResponse> GetFullSyncHistory()
        {
            Logger.LogDebug($"GetFullSyncHistory started");
            var response = new SyncHistoryResponse();
            try
            {
                response.SyncHistory = await _dalSyncJob.GetFullSyncJobHistory();
            }
            catch (Exception e)
            {
                CreateErrorResponse(response, e, $"GetFullSyncHistory error", "Error getting sync history");
            }
            return response;
        }

        public async Task<SyncHistoryDetailsResponse> GetSyncHistoryDetailsByJobId(long jobId)
        {
            Logger.LogDebug($"GetSyncHistoryDetailsByJobId started");
            var response = new SyncHistoryDetailsResponse();
            try
            {
                response.Stages = await _dalSyncJob.GetSyncHistoryDetailsByJobId(jobId);
            }
            catch (Exception e)
            {
                CreateErrorResponse(response, e, $"GetSyncHistoryDetailsByJobId error", "Error getting sync history details");
            }
            return response;
        }
    }
}
