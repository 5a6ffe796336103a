/*
 * Quartz job that prunes one customer's sync-job data, taking the customer name from the job data
 * map. Expired sync jobs past the configured hour limit are either stepped back one status and
 * saved, or deleted together with their scan results. Then expired LDAP checks, duplicated active
 * objects and older job history are removed, in that order. Data-access objects come from the base
 * class factories for each customer, and failures are logged with the customer name instead of
 * being rethrown.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Dal.DataAccess;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.DTOs.DbProjections.SyncJobs;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Service.Infrastructure;
using Quartz;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Service.Jobs {
    /// <summary>
    /// Quartz will not start a second run of this job detail while one is still running, so cleanup
    /// passes of the same detail never overlap.
    /// </summary>
    [DisallowConcurrentExecution]
    public class CleanupJob : BaseJob, IJob {
        /// <summary>
        /// Not readonly: CleanExpiredLdapChecks replaces the injected instance with one bound to
        /// the customer being cleaned.
        /// </summary>
        private IDalLdapCheck _dalLdapCheck;
        private readonly IMapper _mapper;

        public CleanupJob(ILogger<CleanupJob> logger, ILdapServiceAppConfig appConfig,
            IDalLdapCheck dalLdapCheck, IPersistenceConfigFactory persistenceConfigFactory, IMapper mapper,
            LdapServiceConfigPath ldapServiceConfigPath)
            : base(logger, appConfig, persistenceConfigFactory, ldapServiceConfigPath) {
            _dalLdapCheck = dalLdapCheck;
            _mapper = mapper;
        }

        public async Task Execute(IJobExecutionContext context) {
            try {
                // If the entry is not a string, as yields null, and that null, not the default "",
                // is passed on to the factory methods.
                await CleanExpiredJobsAsync(context.JobDetail.JobDataMap["customer"] as string);
            }
            catch (Exception exception) {
                Logger.LogError(exception, "CleanupJob::Execute error");
            }
        }

        /// <summary>
        /// Runs the whole per-customer cleanup concurrently for each name in the fixed list;
        /// Task.WhenAll finishes once every run has finished, and each run logs its own errors.
        /// </summary>
        private async Task SaasCleanExpiredJobsAsync() {
            var saasCustomerList = new List<string> {
                "user1",
                "uiuser"
            };
            await Task.WhenAll(saasCustomerList.Select(CleanExpiredJobsAsync));
        }

        private async Task CleanExpiredJobsAsync(string saasCustomerName = "") {
            try {
                // Both data-access objects are built for this customer's store, so every delete
                // below targets that customer only.
                var dalSyncJob = CreateDalSyncJobInstance(_mapper, saasCustomerName);
                var dalScanResult = CreateDalScanResultInstance(saasCustomerName);
                var expiredJobs = await dalSyncJob.GetExpiredJobsAsync(AppConfig.SyncJobExpirationHours);

                foreach (var job in expiredJobs) {
                    // Statuses are compared by enum order. A job past StructureResultStarted is
                    // moved back one step and kept; for example, a job one step beyond it becomes
                    // StructureResultStarted. A job at or before it is removed.
                    if (job.Status > SyncJobStatus.StructureResultStarted) {
                        job.Status--;

                        await dalSyncJob.SaveJobAsync(job);
                    }
                    else {
                        // Scan results are deleted before the job that owns them.
                        await dalScanResult.DeleteScanResultByJobIdAsync(job.JobId);
                        await dalSyncJob.DeleteJobByIdAsync(job.JobId);
                    }
                }

                // This step has no try/catch of its own, so a failure here lands in the catch
                // below and skips the two later steps. Those two catch and log their own errors,
                // so either can fail without stopping the other.
                await CleanExpiredLdapChecks(saasCustomerName);

                await CleanDuplicatedActiveObjects(saasCustomerName);

                await CleanOlderJobHistory(saasCustomerName);
            }
            catch (Exception exception) {
                Logger.Log(LogLevel.Error, new CustomerLogEvent("CleanupJob::CleanExpiredJobsAsync error")
                    .WithProperty("customerName", saasCustomerName), exception, CustomerLogEvent.Formatter);
            }
        }

        private async Task CleanExpiredLdapChecks(string saasCustomerName = "") {
            _dalLdapCheck = CreateDalLdapCheckInstance(saasCustomerName);

            await _dalLdapCheck.DeleteExpiredLdapChecksAsync(AppConfig.LdapCheckExpireSec);
        }

        private async Task CleanDuplicatedActiveObjects(string saasCustomerName = "") {
            try {
                var dalActiveObjects = CreateDalActiveObjectsInstance(saasCustomerName);
                await dalActiveObjects.DeleteDuplicatedActiveObjects(0);
            }
            catch (Exception exception) {
                Logger.Log(LogLevel.Error, new CustomerLogEvent("CleanupJob::CleanDuplicatedActiveObjects error")
                    .WithProperty("customerName", saasCustomerName), exception, CustomerLogEvent.Formatter);
            }
        }

        private async Task CleanOlderJobHistory(string saasCustomerName = "") {
            try {
                var dalSyncJob = CreateDalSyncJobInstance(_mapper, saasCustomerName);
                await dalSyncJob.DeleteOlderJobHistoryAsync();
            }
            catch (Exception exception) {
                Logger.Log(LogLevel.Error, new CustomerLogEvent("CleanupJob::CleanOlderJobHistory error")
                    .WithProperty("customerName", saasCustomerName), exception, CustomerLogEvent.Formatter);
            }
        }
    }
}
