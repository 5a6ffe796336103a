/*
 * Sets up the service's recurring Quartz jobs. Outside SaaS mode, the scan-result, cleanup and
 * failed-sync cleanup jobs each get their own scheduler from in-memory properties, with an empty
 * customer name. In SaaS mode a configuration job and a resource-creation job are scheduled.
 * ScheduleCloudJobs builds the customer list from the cloud API, deletes jobs of customers no
 * longer listed, and schedules the same three jobs per customer from the Quartz config file and
 * the database connection string. Each scheduling method looks for an existing job key first,
 * schedules only when none exists, and at most reschedules when the stored interval differs from
 * configuration, so repeated calls are harmless. Failures are logged, not thrown.
 */
using Microsoft.Extensions.Logging;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;
using Quartz.Impl.Triggers;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Service.Infrastructure;
using BravaTia.Ldap.Service.Jobs;
using System.Collections.Generic;
using BravaTia.Ldap.Models.Class;
using BravaTia.Cloud.RestApi.Models;

namespace BravaTia.Ldap.Service.Workers
{
    public class ScheduledJobsWorker : BaseWorker, IScheduledJobsWorker
    {
        private readonly ILdapServiceAppConfig _appConfig;
        private readonly LdapServiceConfigPath _configPath;
        private readonly IHttpApiWorker _httpApiWorker;
        public ScheduledJobsWorker(ILogger<ScheduledJobsWorker> logger, ILdapServiceAppConfig appConfig, 
            LdapServiceConfigPath configPath, IHttpApiWorker httpApiWorker) : base(logger, appConfig)
        {
            _appConfig = appConfig;
            _configPath = configPath;
            _httpApiWorker = httpApiWorker;
        }

        public void ScheduleJobs()
        {
            if (_appConfig.SaasMode)
            {
                // In SaaS mode the configuration and resource-creation jobs are scheduled here, one
                // after the other on the one cloud scheduler; customer jobs come from
                // ScheduleCloudJobs.
                Task.Factory.StartNew(async () =>
                {
                    await this.StartCloudJobConfigurationAsync();
                    await this.StartCloudJobCreateResourcesAsync();
                });

                return;
            }

            // StartNew with an async lambda yields an unawaited Task<Task>, so ScheduleJobs
            // returns before these finish and the three run concurrently. Each method's own catch
            // block is what logs a failure.
            Task.Factory.StartNew(async () => await this.StartScanResultJobAsync("", QuartzPropertyFactory.GetRamProps<ScanResultJob>()));
            Task.Factory.StartNew(async () => await this.SchedulerCleanupJobAsync("", QuartzPropertyFactory.GetRamProps<CleanupJob>()));
            Task.Factory.StartNew(async () => await this.StartFailedSyncCleanupJobAsync("", QuartzPropertyFactory.GetRamProps<FailedSyncCleanupJob>()));
        }

        public async Task ScheduleCloudJobs()
        {
            HashSet<string> customers = null;
            // Cleared whenever a product's Master Id lookup fails, so a partial customer list can
            // never lead to deleting other customers' jobs below.
            bool canUnscheduleJobs = true;

            if (AppConfig.UseSpecialActivationMechanism)
            {
                List<string> masterIds = new List<string>();
                CloudPortalProduct[] backendProducts = 
                [
                    CloudPortalProduct.Named,
                    CloudPortalProduct.Concurrent,
                    CloudPortalProduct.ONE
                ];
                foreach (var product in backendProducts)
                {
                    try
                    {
                        MasterIdResponse cloudMasterIds = await _httpApiWorker.GetCloudMasterIdsByProductAsync((int)product);
                        if (cloudMasterIds.IsError)
                        {
                            Logger.LogError($"Failed to get Master Ids for {product} product");
                            canUnscheduleJobs = false;
                        }
                        // Except adds only ids not yet collected, for example [A, B] followed by
                        // [B, C] gives [A, B, C].
                        masterIds.AddRange(cloudMasterIds.MasterIds.Except(masterIds));
                    }
                    catch (Exception ex)
                    {
                        canUnscheduleJobs = false;
                        Logger.LogError(ex, $"Failed to get Master Ids for {product} product");
                    }
                }
                customers = masterIds.ToHashSet();
            }
            else
            {
                var customerCloudResponse = await _httpApiWorker.GetCloudCustomerNamesAsync();
                // Only accounts with both DssUsed and HasDssDb count. On an error response,
                // customers stays null and the block below is skipped, so nothing is scheduled or
                // removed.
                if (customerCloudResponse.IsError == false)
                {
                    var customerNames = customerCloudResponse.CloudAccounts
                        .Where(a => a.DssUsed && a.HasDssDb)
                        .Select(x => x.CustomerName);

                    customers = customerNames.ToHashSet();
                }
            }

            if (customers != null)
            {
                // If the QuartzConfigs file does not exist, the properties come back empty,
                // without even the connection string.
                var cloudProperties = QuartzPropertyFactory.GetCloudProps(Common.Utils.GetQuartzConnectionString(new LdapServiceConfigFactory(_configPath).Config), AppConfig.QuartzConfigs);
                var factory = new StdSchedulerFactory(cloudProperties);
                // This scheduler is only used to list and delete job keys here; it is not started.
                var schedulers = await factory.GetScheduler();
                var cloudJobKeys = await schedulers.GetJobKeys(GroupMatcher<JobKey>.GroupStartsWith(JobKeys.CloudGroupPrefix));

                // Each id is prefixed with "customer_", for example id 42 gives the group
                // "customer_42". This set is compared with job groups below.
                var customerGroups = customers
                    .Select(c => "customer_" + c)
                    .ToHashSet();
                if (canUnscheduleJobs)
                {
                    // Any cloud-prefixed job whose group is not a current customer group is
                    // unscheduled and deleted. For example, with customers {a}, a job in
                    // customer_b is removed.
                    var redundantJobs = cloudJobKeys
                        .Where(j => !customerGroups.Contains(j.Group))
                        .ToArray();
                    foreach (var job in redundantJobs)
                    {
                        await schedulers.CleanJob(job);
                    }
                }

                // The three jobs are scheduled in sequence for each customer. Each method catches
                // its own errors, so one failing customer does not stop the rest.
                foreach (var customer in customers)
                {
                    await StartScanResultJobAsync(customer, cloudProperties);
                    await SchedulerCleanupJobAsync(customer, cloudProperties);
                    await StartFailedSyncCleanupJobAsync(customer, cloudProperties);
                }
            }
        }


        #region privates

        private async Task StartCloudJobConfigurationAsync()
        {
            try
            {
                Logger.LogDebug($"Start StartCloudJobConfigurationAsync");

                // Built with an empty customer name and a fixed 60-second repeat.
                var jobDetail = JobBuilder.Create<SassJobSchedulerConfigurationJob>().BuildForDss();
                var trigger = TriggerBuilder.Create().BuildForDss<SassJobSchedulerConfigurationJob>(
                    customerName: "",
                    scheduleAction: x => x.WithIntervalInSeconds(60).RepeatForever());

                var connStr = Common.Utils.GetQuartzConnectionString(new LdapServiceConfigFactory(_configPath).Config);

                var cloudProperties = QuartzPropertyFactory.GetCloudProps(connStr, AppConfig.QuartzConfigs);
                var factory = new StdSchedulerFactory(cloudProperties);
                var scheduler = await factory.GetForJob<SassJobSchedulerConfigurationJob>(_configPath);
                await scheduler.Start();
                var jobKey = await scheduler.GetJobKey<SassJobSchedulerConfigurationJob>(customer : "");
                // The first run schedules the job. Later runs keep the stored trigger unless its
                // interval differs from 60 s by more than 0.1 s.
                if (jobKey == null)
                { 
                    await scheduler.ScheduleJob(jobDetail, trigger);
                }
                else
                {
                    var currentTrigger = await scheduler.GetTrigger<SimpleTriggerImpl>(jobKey);
                    if (Math.Abs(currentTrigger.RepeatInterval.TotalSeconds - 60) > 0.1)
                    {
                        // Replaces the trigger registered under this key with the newly built one.
                        await scheduler.RescheduleJob(trigger.Key, trigger);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Failed to schedule StartCloudJobConfiguration");
            }
        }

        private async Task StartCloudJobCreateResourcesAsync()
        {
            // Converted before the try, so a value that fails to convert leaves this method as an
            // exception instead of being logged by the catch below.
            var repeatInterval = Convert.ToInt32(_appConfig.CloudCreateResourceJobSeconds);
            try
            {
                Logger.LogDebug($"Start StartCloudJobCreateResourcesAsync");

                var jobDetail = JobBuilder.Create<CreateResourcesJob>().BuildForDss();
                var trigger = TriggerBuilder.Create().BuildForDss<CreateResourcesJob>(
                    customerName: "",
                    scheduleAction: x => x.WithIntervalInSeconds(repeatInterval).RepeatForever());

                var connStr = Common.Utils.GetQuartzConnectionString(new LdapServiceConfigFactory(_configPath).Config);
                var cloudProperties = QuartzPropertyFactory.GetCloudProps(connStr, AppConfig.QuartzConfigs);
                var factory = new StdSchedulerFactory(cloudProperties);
                var scheduler = await factory.GetForJob<CreateResourcesJob>(_configPath);
                await scheduler.Start();
                var jobKey = await scheduler.GetJobKey<CreateResourcesJob>(customer: "");
                if (jobKey == null)
                {
                    await scheduler.ScheduleJob(jobDetail, trigger);
                }
                else
                {
                    var currentTrigger = await scheduler.GetTrigger<SimpleTriggerImpl>(jobKey);
                    // The stored interval is compared with the configured seconds, for example
                    // stored 300 and configured 600 differ by 300, which is more than 0.1, so the
                    // job is rescheduled.
                    if (Math.Abs(currentTrigger.RepeatInterval.TotalSeconds - repeatInterval) > 0.1)
                    {
                        await scheduler.RescheduleJob(trigger.Key, trigger);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Failed to schedule StartCloudJobCreateResourcesAsync");
            }
        }

        public async Task StartScanResultJobAsync(string customerName, NameValueCollection properties)
        {
            try
            {
                Logger.Log(LogLevel.Debug, default(EventId),
                    new CustomerLogEvent($"Start StartScanResultJobAsync customer {customerName}", null).WithProperty("customerName", customerName),
                    null, CustomerLogEvent.Formatter);

                // The customer name is stored in the job's data map under "customer" and also used
                // to name the job's key.
                var jobDetail = JobBuilder.Create<ScanResultJob>().UsingJobData("customer", customerName).BuildForDss(customerName);
                var trigger = TriggerBuilder.Create().BuildForDss<ScanResultJob>(customerName,
                        scheduleAction: x => x.WithIntervalInSeconds(_appConfig.ScanResultJobScanIntervalSec).RepeatForever(), isSaasMode: !_appConfig.SaasMode);

                var factory = new StdSchedulerFactory(properties);
                var scheduler = await factory.GetForJob<ScanResultJob>(_configPath);
                await scheduler.Start();
                var jobKey = await scheduler.GetJobKey<ScanResultJob>(customerName);
                if (jobKey == null)
                {
                    await scheduler.ScheduleJob(jobDetail, trigger);
                }
                else
                {
                    var currentTrigger = await scheduler.GetTrigger<SimpleTriggerImpl>(jobKey);
                    // A tolerance of 0.5 s: a stored 30 s against a configured 30 leaves the
                    // trigger alone, while a stored 60 s against 30 reschedules it.
                    if (Math.Abs(currentTrigger.RepeatInterval.TotalSeconds - _appConfig.ScanResultJobScanIntervalSec) > 0.5)
                    {
                        await scheduler.RescheduleJob(trigger.Key, trigger);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, default(EventId),
                    new CustomerLogEvent("Failed to schedule StartScanResultJobAsync", ex).WithProperty("customerName", customerName),
                    ex, CustomerLogEvent.Formatter);
            }
        }

        private async Task SchedulerCleanupJobAsync(string customerName, NameValueCollection schedulerProps)
        {
            try
            {
                Logger.Log(LogLevel.Debug, default(EventId),
                    new CustomerLogEvent($"ScheduledJobsWorker::scheduler CleanupJob customer {customerName}", null).WithProperty("customerName", customerName),
                    null, CustomerLogEvent.Formatter);

                var jobDetail = JobBuilder.Create<CleanupJob>().UsingJobData("customer", customerName).BuildForDss(customerName);
                // The interval is in hours here, not seconds.
                var trigger = TriggerBuilder.Create().BuildForDss<CleanupJob>(customerName, 
                    x => x.WithIntervalInHours(_appConfig.CleanUpJobIntervalHours).RepeatForever(), isSaasMode: !_appConfig.SaasMode);

                var factory = new StdSchedulerFactory(schedulerProps);
                var scheduler = await factory.GetForJob<CleanupJob>(_configPath);
                await scheduler.Start();
                var jobKey = await scheduler.GetJobKey<CleanupJob>(customerName);
                if (jobKey == null)
                {
                    await scheduler.ScheduleJob(jobDetail, trigger);
                    // Returns early so that a newly scheduled job is not also compared with its
                    // own trigger.
                    return;
                }

                var currentTrigger = await scheduler.GetTrigger<SimpleTriggerImpl>(jobKey);
                // Compared in hours with a 0.5 h tolerance, for example a stored 12 h against a
                // configured 24 gives |12 − 24| = 12, so the job is rescheduled.
                if (Math.Abs(currentTrigger.RepeatInterval.TotalHours - _appConfig.CleanUpJobIntervalHours) > 0.5)
                {
                    await scheduler.RescheduleJob(trigger.Key, trigger);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, default(EventId),
                    new CustomerLogEvent("ScheduledJobsWorker: error scheduling CleanupJob", ex).WithProperty("customerName", customerName),
                    ex, CustomerLogEvent.Formatter);
            }
        }

        private async Task StartFailedSyncCleanupJobAsync(string customerName, NameValueCollection schedulerProps)
        {
            try
            {
                Logger.Log(LogLevel.Debug, default(EventId),
                    new CustomerLogEvent($"Start StartFailedSyncCleanupJobAsync customer {customerName}", null).WithProperty("customerName", customerName),
                    null, CustomerLogEvent.Formatter);

                var jobDetail = JobBuilder.Create<FailedSyncCleanupJob>().UsingJobData("customer", customerName).BuildForDss(customerName);

                var factory = new StdSchedulerFactory(schedulerProps);
                var scheduler = await factory.GetForJob<FailedSyncCleanupJob>(_configPath);
                await scheduler.Start();
                var jobKey = await scheduler.GetJobKey<FailedSyncCleanupJob>(customerName);
                // The fixed one-hour trigger is built only when the job is absent. An existing job
                // is never rescheduled, so its stored interval stays as it is.
                if (jobKey == null)
                {
                    var trigger = TriggerBuilder.Create().BuildForDss<FailedSyncCleanupJob>(customerName,
                        x => x.WithIntervalInHours(1).RepeatForever(), isSaasMode: !_appConfig.SaasMode);
                    await scheduler.ScheduleJob(jobDetail, trigger);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, default(EventId),
                    new CustomerLogEvent("StartFailedSyncCleanupJobAsync: error scheduling CleanupJob", ex).WithProperty("customerName", customerName),
                    ex, CustomerLogEvent.Formatter);
            }
        }

        #endregion
    }
}
