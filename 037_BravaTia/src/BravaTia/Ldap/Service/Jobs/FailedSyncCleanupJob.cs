/*
 * Quartz job that finds one customer's sync jobs stuck in a processing status and fails them. Jobs
 * in the pre-scan range fail once they have gone unchanged for the configured hours. Jobs in the
 * post-scan range fail on a timeout, and those at ScanDataRetrieved also need their scan-result
 * count to have stopped growing between runs. That count is kept in the job data map under
 * "ScanResultCountForJobId {id}" and survives between runs. Failing a job writes a FailedOnServer
 * history entry, sends a notification, and deletes its scan results and then the job itself.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Service.Infrastructure;
using Quartz;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Service.Jobs {
    /// <summary>
    /// Runs of this job detail never overlap, and changes to its JobDataMap are saved after each
    /// run; the per-job scan counts rely on that to be seen by the next run.
    /// </summary>
    [DisallowConcurrentExecution]
    [PersistJobDataAfterExecution]
    public class FailedSyncCleanupJob : BaseJob, IJob {
        private readonly ILdapServiceAppConfig _appConfig;
        /// <summary>
        /// Reassigned on each run to the customer's store; the injected instances are only used
        /// until then.
        /// </summary>
        private IDalSyncJob _dalSyncJob;
        private IDalScanResult _dalScanResult;
        private readonly IMapper _mapper;
        private readonly INotificationWorker _notificationWorker;

        public FailedSyncCleanupJob(ILogger<FailedSyncCleanupJob> logger, ILdapServiceAppConfig appConfig,
            IPersistenceConfigFactory persistenceConfigFactory, IDalSyncJob dalSyncJob, IDalScanResult dalScanResult,
            IMapper mapper, INotificationWorker notificationWorker, LdapServiceConfigPath ldapServiceConfigPath)
            : base(logger, appConfig, persistenceConfigFactory, ldapServiceConfigPath) {
            _appConfig = appConfig;
            _dalSyncJob = dalSyncJob;
            _dalScanResult = dalScanResult;
            _mapper = mapper;
            _notificationWorker = notificationWorker;
        }

        public async Task Execute(IJobExecutionContext context) {
            try {
                await CleanFailedJobsAsync(context, context.JobDetail.JobDataMap["customer"] as string);
            }
            catch (Exception exception) {
                Logger.LogError(exception, "FailedSyncCleanupJob Execute error");
            }
        }

        private async Task CleanFailedJobsAsync(IJobExecutionContext context, string saasCustomerName = "") {
            try {
                _dalSyncJob = CreateDalSyncJobInstance(_mapper, saasCustomerName);
                _dalScanResult = CreateDalScanResultInstance(saasCustomerName);

                var allJobsProjectionDto = await _dalSyncJob.GetAllJobsForFailedSyncCleanupAsync(_mapper);
                // Keeps only jobs from Initial to UploadFromDssCompleted by enum order; jobs in
                // other statuses are left alone.
                var syncJobChecks = allJobsProjectionDto
                    .Where(s => s.Status >= SyncJobStatus.Initial && s.Status <= SyncJobStatus.UploadFromDssCompleted)
                    .ToList();

                // With no job in range, every stored scan count is stale, so all such keys are
                // removed.
                if (syncJobChecks.IsNullOrEmpty()) {
                    foreach (var item in context.JobDetail.JobDataMap.Where(i => i.Key.StartsWith("ScanResultCountForJobId"))) {
                        context.JobDetail.JobDataMap.Remove(item.Key);
                    }
                    return;
                }

                foreach (var syncJobCheck in syncJobChecks) {
                    // A job is checked by one or both methods, depending on which of the two
                    // ranges its status falls in.
                    if (syncJobCheck.Status >= SyncJobStatus.Initial && syncJobCheck.Status <= SyncJobStatus.WaitUserApprove) {
                        await SyncJobCheckPre(context, syncJobCheck);
                    }

                    if (syncJobCheck.Status >= SyncJobStatus.ScanDataRetrieved && syncJobCheck.Status <= SyncJobStatus.UploadFromDssCompleted) {
                        await SyncJobCheckPost(context, syncJobCheck);
                    }
                }
            }
            catch (Exception exception) {
                Logger.Log(LogLevel.Error, new CustomerLogEvent("CleanupJob::CleanFailedJobsAsync error")
                    .WithProperty("customerName", saasCustomerName), exception, CustomerLogEvent.Formatter);
            }
        }

        private async Task SyncJobCheckPre(IJobExecutionContext context, Models.DTOs.DbProjections.SyncJobs.SyncJobProjectionDto syncJobData) {
            var timeSpent = DateTime.UtcNow - syncJobData.JobUpdateDate;
            // Whole hours, rounded down: a job last updated 5 h 59 min ago counts as 5.
            var totalHoursSpent = (int)Math.Floor(timeSpent.TotalHours);

            if (totalHoursSpent >= _appConfig.DsaJobUnchangedStatusHours) {
                var errorMessage = $"Trying to Remove job {syncJobData?.JobId} ({syncJobData.SyncDefName}) from SyncJobCheckPre.";
                Logger.LogDebug(errorMessage);

                await RemoveFailedJobDataAsync(context, syncJobData, errorMessage);
            }
        }

        private async Task SyncJobCheckPost(IJobExecutionContext context, Models.DTOs.DbProjections.SyncJobs.SyncJobProjectionDto syncJobData) {
            var timeSpent = DateTime.UtcNow - syncJobData.JobUpdateDate;
            var totalHoursSpent = (int)Math.Floor(timeSpent.TotalHours);

            context.JobDetail.JobDataMap.TryGetValue($"ScanResultCountForJobId {syncJobData.JobId}", out var countObj);
            // Null when no count is stored for this job yet.
            var scanCountForCurrentJob = (int?)countObj;

            if (syncJobData.Status == SyncJobStatus.ScanDataRetrieved) {
                // Getting ScanResults from DB
                var scanResults = await _dalScanResult.GetScanResultDataAsync(syncJobData.JobId);
                var newScanCount = scanResults.Count;

                // Worked case with a 6 h timeout and a stored count of 10: now 10 results at 7 h
                // means removal, while 12 results stores 12 and keeps the job even though it is
                // past the timeout.
                if (scanCountForCurrentJob != null) {
                    if (newScanCount == scanCountForCurrentJob && totalHoursSpent >= _appConfig.FailedSyncCleanupJobTimeoutHours) {
                        await RemoveFailedJobDataAsync(context, syncJobData, $"Sync Cleanup Job for JobId {syncJobData.JobId} ({syncJobData.SyncDefName}) timeout");
                    }
                    else {
                        context.JobDetail.JobDataMap[$"ScanResultCountForJobId {syncJobData.JobId}"] = newScanCount;
                    }

                    // Returning here skips the plain timeout check below whenever a count already
                    // existed.
                    return;
                }

                // First sighting: the count is stored and the job still falls through to the
                // timeout check, so a job already past the timeout is failed at once.
                context.JobDetail.JobDataMap[$"ScanResultCountForJobId {syncJobData.JobId}"] = newScanCount;
            }

            // Post-scan statuses other than ScanDataRetrieved fail on elapsed time alone.
            if (totalHoursSpent >= _appConfig.FailedSyncCleanupJobTimeoutHours) {
                await RemoveFailedJobDataAsync(context, syncJobData, $"Sync Cleanup Job for JobId {syncJobData.JobId} ({syncJobData.SyncDefName}) timeout");
            }
        }

        private async Task RemoveFailedJobDataAsync(IJobExecutionContext context, Models.DTOs.DbProjections.SyncJobs.SyncJobProjectionDto syncJob, string errorMessage) {
            var jobData = new Models.Class.SyncJobData() {
                JobId = syncJob.JobId,
                Status = SyncJobStatus.FailedOnServer,
                ErrorMessage = errorMessage,
                SyncDefData = new Models.SyncDefinition.SyncDef() {
                    SyncDefId = syncJob.SyncDefId
                },
            };

            // The history entry and notification are issued first, then the scan results are
            // deleted before the job that owns them.
            await _dalSyncJob.AddJobHistory(jobData);
            await _notificationWorker.SendFailedJobNotification(jobData);

            await _dalScanResult.DeleteScanResultByJobIdAsync(syncJob.JobId);
            await _dalSyncJob.DeleteJobByIdAsync(syncJob.JobId);

            // Drops the stored count, so a removed job leaves no key behind in the persisted map.
            if (context.JobDetail.JobDataMap.ContainsKey($"ScanResultCountForJobId {syncJob.JobId}")) {
                context.JobDetail.JobDataMap.Remove($"ScanResultCountForJobId {syncJob.JobId}");
            }
        }
    }
}
