/*
 * Quartz job that sends one customer's scan results on to JALDEREN. Each run reloads the service
 * config and stops if the LDAP service is not approved. It then claims the sync jobs waiting for
 * JALDEREN and, for each one, builds a fresh ScanResultJobWorker wired to that customer's database
 * to process the job's scan results. The worker's object graph is built by hand: data-access
 * objects, HTTP, Kafka and JALDEREN API workers, and a scan result processor, all sharing one
 * session builder and one request-settings object.
 */
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Dal.DataAccess;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Service.Infrastructure;
using BravaTia.Ldap.Service.Workers;
using Quartz;
using System;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Service.Jobs {
    /// <summary>
    /// Runs of this job detail never overlap, so a run finishes its claimed jobs before the next
    /// run of the same detail starts.
    /// </summary>
    [DisallowConcurrentExecution]
    public class ScanResultJob : BaseJob, IJob {
        private readonly LdapServiceConfigFactory _serviceConfig;
        private readonly IMapper _mapper;
        private readonly INotificationWorker _notificationWorker;

        public ScanResultJob(ILogger<ScanResultJob> logger, ILdapServiceAppConfig appConfig,
            LdapServiceConfigFactory serviceConfig, IPersistenceConfigFactory persistenceConfigFactory,
            IMapper mapper, INotificationWorker notificationWorker, LdapServiceConfigPath configPath)
            : base(logger, appConfig, persistenceConfigFactory, configPath) {
            _serviceConfig = serviceConfig;
            _mapper = mapper;
            _notificationWorker = notificationWorker;

            // Loaded once at construction and again at the start of every run, so the approval
            // flag read in Execute reflects the config as it stands for that run.
            _serviceConfig.ReloadConfig();
        }

        public async Task Execute(IJobExecutionContext context) {
            try {
                _serviceConfig.ReloadConfig();
                if (!_serviceConfig.Config.LdapServiceApproved) {
                    Logger.LogError("ScanResultJob Execute error: Ldap service is not approved.");
                    return;
                }

                Logger.LogDebug("Executing ScanResultJob");

                // Only outside SaaS mode: a cache flag shows whether DSS security mode is synced
                // with the JALDEREN server. If it is missing or false, only a warning is logged and
                // processing continues.
                if (!AppConfig.SaasMode) {
                    bool dssTookSecurityMode = false;
                    object dssTookSecurityModeObj = CacheHelper.GetObjectFromCache(CacheHelper.DssTookSecurityProperties);

                    // A missing cache entry or a value that is not a bool counts as not synced.
                    if (dssTookSecurityModeObj is bool tookSecurityMode && tookSecurityMode) {
                        dssTookSecurityMode = tookSecurityMode;
                    }

                    if (!dssTookSecurityMode) {
                        Logger.LogWarning("The security mode of DSS is not synchronized with JALDEREN server. Make sure JALDEREN server is working, and after this restart DSS");
                    }
                }
                
                // A "customer" entry that is not a string becomes null, and that null is passed on
                // instead of the default "".
                await ProcessScanResultToJalderenAsync(context.JobDetail.JobDataMap["customer"] as string);
            }
            catch (Exception exception) {
                Logger.LogError(exception, "ScanResultJob Execute error");
            }
        }

        private async Task ProcessScanResultToJalderenAsync(string saasCustomerName = "") {
            var dalSyncJob = CreateDalSyncJobInstance(_mapper, saasCustomerName);
            // Picks jobs in the three WaitingJALDEREN statuses and assigns them in the same call.
            var jobsDataToWork = await dalSyncJob.GetJobsByStatusAndAssign(new() {
                SyncJobStatus.WaitingJALDEREN,
                SyncJobStatus.WaitingJALDERENForServerDeletion,
                SyncJobStatus.WaitingJALDERENForServerCreation
            });

            // A null or empty result logs a debug entry tagged with the customer name and ends the
            // run.
            if (jobsDataToWork == null || jobsDataToWork.Count == 0) {
                Logger.Log(LogLevel.Debug, new CustomerLogEvent("ProcessScanResultToJalderenAsync: no jobs to work")
                    .WithProperty("customerName", saasCustomerName), null, CustomerLogEvent.Formatter);
                return;
            }

            foreach (var job in jobsDataToWork) {
                Logger.Log(LogLevel.Debug, new CustomerLogEvent($"ProcessScanResultToJalderenAsync: job={job}")
                    .WithProperty("customerName", saasCustomerName), null, CustomerLogEvent.Formatter);
                // A new worker and dependency graph is built for each job, so no worker state
                // carries over from one job to the next.
                var scanResultJobWorker = CreateJalderenScanResultWorkerInstance(saasCustomerName);
                // Jobs are processed one after another. An exception from one ends the loop and is
                // logged by Execute, leaving the remaining jobs of this batch unprocessed in this
                // run.
                await scanResultJobWorker.ProcessScanResultsAsync(job.JobId);
            }
        }

        /// <summary>
        /// All data-access objects share one session builder for the customer's database. The
        /// request settings carry the customer name to the JALDEREN and processor workers.
        /// </summary>
        private ScanResultJobWorker CreateJalderenScanResultWorkerInstance(string saasCustomerName = "") {
            var serviceConfig = CreateLdapServiceConfigFactoryInstance(saasCustomerName);
            var sessionBuilderInstance = CreateSessionFactoryBuilderInstance(saasCustomerName);
            var httpApiWorker = new HttpApiWorker(GetLogger<HttpApiWorker>(), AppConfig);
            var kafkaWorker = new KafkaWorker(GetLogger<KafkaWorker>(), AppConfig);
            var ldapServiceRequestSettings = new LdapServiceRequestSettings(new HttpContextAccessor()) {
                CloudCustomerName = saasCustomerName
            };
            var jaldeRenApiWorker = new JalderenApiWorker(GetLogger<JalderenApiWorker>(), AppConfig, ldapServiceRequestSettings,
                serviceConfig, httpApiWorker);
            var dalScanResult = new DalScanResult(GetLogger<DalScanResult>(), sessionBuilderInstance);

            var dalSyncJob = CreateDalSyncJobInstance(_mapper, saasCustomerName);
            var dalConfig = new DalConfig(GetLogger<DalConfig>(), sessionBuilderInstance);
            // The sync-definition DAL is given the same sync-job DAL and session builder as the
            // rest of the graph.
            var dalSyncDef = new DalSyncDef(GetLogger<DalSyncDef>(), sessionBuilderInstance, dalSyncJob, dalConfig, _mapper);

            var dalEntity = new DalEntity(GetLogger<DalEntity>(), sessionBuilderInstance, _mapper);

            // dalEntity, dalScanResult and dalSyncJob are handed to both the processor and the
            // worker, so both act on the same instances.
            var scanResultProcessor = new ScanResultProcessor(GetLogger<ScanResultProcessor>(), AppConfig, dalEntity, dalScanResult, dalSyncJob, _notificationWorker, ldapServiceRequestSettings);

            // The injected _serviceConfig is passed, not the customer-specific serviceConfig used
            // for the JALDEREN worker.
            return new ScanResultJobWorker(GetLogger<ScanResultJobWorker>(), AppConfig, jaldeRenApiWorker, _notificationWorker,
                dalScanResult, scanResultProcessor, dalSyncJob, dalSyncDef, dalEntity, httpApiWorker, ldapServiceRequestSettings, kafkaWorker, _serviceConfig, _mapper);
        }
    }
}
