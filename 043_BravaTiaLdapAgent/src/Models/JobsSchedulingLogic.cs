/*
 * Creates, starts and fills Quartz schedulers for the agent's registration, LDAP check, sync-now
 * monitoring and LDAP sync jobs, each scheduler looked up by instance name. Each scheduling method
 * gets its scheduler through GetScheduler, attaches a job factory built over a small service
 * collection, calls Start, then schedules a job whose JobDataMap carries the configuration and
 * logger. Sync jobs are mirrored in a list of SyncJobDataExt records that is persisted through
 * AgentCacheWorker after each add, update or removal, and the removal methods reconcile that list
 * against server responses. Interval cycles keep their next start time in CacheHelper. Time-of-day
 * cycles are converted from UTC to local cron triggers, shifting the week day when the conversion
 * crosses midnight.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using NLog;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Models.SyncDefinition;
using BravaTia.Ldap.Models.Class;
using Microsoft.Extensions.DependencyInjection;
using BravaTia.Ldap.Agent.Jobs;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Agent.Models.Interface;
using BravaTia.Ldap.Models.Enum;
using Quartz.Spi;

namespace BravaTia.Ldap.Agent.Models
{
    /// <summary>
    /// Holds no fields; shared state lives in the Quartz scheduler repository, in CacheHelper and
    /// in the AgentCacheWorker store.
    /// </summary>
    public class JobsSchedulingLogic
    {
        /// <summary>
        /// StdSchedulerFactory returns an already created scheduler with the same instance name
        /// from the process-wide repository, so every call with the same type reaches the same
        /// scheduler and its stored jobs; the properties only take effect on the call that first
        /// creates it.
        /// </summary>
        public static async Task<IScheduler> GetScheduler(string type)
        {
            var properties = new NameValueCollection
            {
                {"quartz.serializer.type", "binary"},
                {"quartz.scheduler.instanceName", type}
            };

            // Only the sync-jobs scheduler takes its thread count from configuration; the others
            // keep the Quartz default thread pool.
            if(type == "SchedulerLdapSyncJobs")
            {
                var config = BravaTia.Ldap.Common.Utils.GetConfigRoot();
                var confObj = new AgentConfigApp(config);
                properties.Add("quartz.threadPool.threadCount", confObj.QuartzJobsThreadsCount);
            }

            var factory = new StdSchedulerFactory(properties);
            return await factory.GetScheduler();
        }

        /// <summary>
        /// GetAllSchedulers lists every scheduler created in this process whatever properties are
        /// passed here, and Clear removes their jobs, triggers and calendars without shutting them
        /// down.
        /// </summary>
        public static async Task ClearAll()
        {
            var properties = new NameValueCollection
            {
                {"quartz.serializer.type", "binary"}
            };

            var factory = new StdSchedulerFactory(properties);
            var schedulers = await factory.GetAllSchedulers();

            foreach (var scheduler in schedulers)
            {
              await scheduler.Clear();
            }
        }

        /// <summary>
        /// Replaces the trigger that fired the running execution with a repeating simple trigger.
        /// It first fires one interval from now, e.g. RequestIntervalSec 30 at 12:00:00 UTC gives
        /// 12:00:30 and then every 30 seconds; RescheduleJob drops the old trigger and binds the
        /// new one to the same job.
        /// </summary>
        public static async Task RescheduleMonitoringJob(IScheduler scheduler, IJobExecutionContext context, LdapAgentConfig lcConfig,
            string jobGroup, string jobName, Logger loggerHelper)
        {
            var newTriggerGuid = Guid.NewGuid().ToString();
            var oldTrigger = context.Trigger;
            ITrigger newTrigger = null;

            // The GUID suffix keeps the new trigger key distinct from the one being replaced.
            var triggerNameBuilder = $"{jobName}Trigger_{newTriggerGuid}";
            var nextStartAt = new DateTimeOffset(DateTime.UtcNow.AddSeconds(lcConfig.RequestIntervalSec));
            newTrigger = TriggerBuilder.Create()
                        .WithIdentity(triggerNameBuilder, jobGroup)
                        .StartAt(nextStartAt)
                        .WithSimpleSchedule(x =>
                        {
                            x.WithIntervalInSeconds(lcConfig.RequestIntervalSec)
                                .RepeatForever();
                        })
                        .Build();

            await scheduler.RescheduleJob(oldTrigger.Key, newTrigger);
            loggerHelper.Debug($"job {jobName} Rescheduled");
        }

        /// <summary>
        /// GroupContains matches every group whose name contains groupName as a substring, so a
        /// short name can reach several groups. Pausing first stops their triggers from firing
        /// while the delete runs, and deleting a job also removes its triggers.
        /// </summary>
        public static async Task RemoveFullGroupOfJobs(string schedulerName, string groupName, bool needPause, Logger loggerHelper)
        {
            var scheduler = await GetScheduler(schedulerName);
            var groupMatcher =
                GroupMatcher<JobKey>.GroupContains(groupName);
            var jobKeys = scheduler.GetJobKeys(groupMatcher);
            if(needPause)
            {
                await scheduler.PauseJobs(groupMatcher);
            }
            await scheduler.DeleteJobs(jobKeys.Result);
            loggerHelper.Info($"group of jobs {groupName} removed from scheduler");
        }

        /// <summary>
        /// Interval cycles get one repeating simple trigger and time cycles get one cron trigger
        /// per interval entry. A null cycle is only logged.
        /// </summary>
        public static async Task ScheduleJobByCycle(SyncDef syncDef, IScheduler scheduler, string jobName, string jobGroup, IJobDetail jobDef, string additionalInfo, Logger logger)
        {
            if (syncDef.Cycle != null && syncDef.Cycle.Type == SyncCycleType.Interval)
            {
                // Next start as local time; the cache keys are "{jobName}:{jobGroup}" for the
                // current start and "...__initialTime" for the start the cache was last reset
                // from.
                var scheduledTimeLocal =
                JobsSchedulingLogic.IntervalSyncTimeToLocal(syncDef, logger);
                //make new job only in abscent or changed time fact
                var cachedTimeObj = (DateTime?)CacheHelper.GetObjectFromCache($"{jobName}:{jobGroup}");
                var cachedInitialTimeObj = (DateTime?)CacheHelper.GetObjectFromCache($"{jobName}:{jobGroup}__initialTime");

                // Interval mode uses only the first interval entry, so Intervals must not be
                // empty.
                var intervalHours = syncDef.Cycle.Intervals[0].IntervalHours;

                // The cache is reset when either key is missing or the configured time of day
                // changed; only TimeOfDay is compared, so a date shift alone keeps the cached
                // start.
                if (!cachedTimeObj.HasValue || !cachedInitialTimeObj.HasValue
                    || cachedInitialTimeObj.Value.TimeOfDay != scheduledTimeLocal.TimeOfDay)
                {
                    CacheHelper.SaveObjectToCache($"{jobName}:{jobGroup}", scheduledTimeLocal);
                    CacheHelper.SaveObjectToCache($"{jobName}:{jobGroup}__initialTime", scheduledTimeLocal);
                } else if (DateTime.Now > cachedTimeObj.Value.AddHours(intervalHours))
                {
                    CacheHelper.SaveObjectToCache($"{jobName}:{jobGroup}", cachedTimeObj.Value.AddHours(intervalHours));
                }

                // Re-reads the cache after the updates above; scheduledTimeLocal is used only if
                // the cache returns null.
                DateTime startTriggerTime = 
                    CacheHelper.GetObjectFromCache($"{jobName}:{jobGroup}") != null ? (DateTime)CacheHelper.GetObjectFromCache($"{jobName}:{jobGroup}") :
                    scheduledTimeLocal;

                var trigger = TriggerBuilder.Create()
                    .WithIdentity($"{jobName}Trigger", jobGroup)
                    .WithSchedule(SimpleScheduleBuilder.Create()
                        .WithIntervalInHours(intervalHours)
                        .RepeatForever())
                    .StartAt(startTriggerTime)
                    .Build();
                // ScheduleJob(job, trigger) fails when the job key is already stored, so an
                // existing job is deleted first, which also removes its old "{jobName}Trigger".
                var isExistingjob = await scheduler.CheckExists(new JobKey(jobName, jobGroup));
                if (isExistingjob == true)
                {
                    await scheduler.DeleteJob(new JobKey(jobName, jobGroup));
                }
                await scheduler.ScheduleJob(jobDef, trigger);

                logger.Debug($"job {jobName} was Sсheduled by SyncCycleType = Interval {additionalInfo}, date start = {startTriggerTime}");

                trigger = null;
            }
            else if (syncDef.Cycle != null)
            {
                // All cron triggers are attached to the one job and stored together.
                var jobs = new Dictionary<IJobDetail, IReadOnlyCollection<ITrigger>>();
                var triggersList = new List<ITrigger>();
                var num = 0;
                foreach (var cycleInterval in syncDef.Cycle.Intervals)
                {
                    // Parsing "h:m" gives today's date with that time; SpecifyKind marks it as UTC
                    // so ToLocalTime applies the local offset.
                    var t1 = DateTime.Parse($"{cycleInterval.StartTimeHours}:{cycleInterval.StartTimeMinutes}");
                    var scheduledTimeUtc = DateTime.SpecifyKind(t1, DateTimeKind.Utc);
                    var scheduledTimeLocal = scheduledTimeUtc.ToLocalTime();
                    // When the UTC to local shift crosses midnight, the week day moves with it.
                    var weekDay = CalculateJobWeekDay(cycleInterval.WeekDay, scheduledTimeUtc, scheduledTimeLocal);
                    // Quartz cron fields are seconds, minutes, hours, day of month ('?'), month
                    // and day of week. Example: 23:30 UTC with WeekDay 2 at UTC+2 becomes local
                    // 01:30 next day, weekday 3, "0 30 1 ? * 3".
                    var cron = $"0 {scheduledTimeLocal.Minute} {scheduledTimeLocal.Hour} ? * {weekDay}";

                    // The weekday and running index num keep trigger names unique even when two
                    // entries share a week day.
                    var cronTrigger = TriggerBuilder.Create().WithIdentity($"{jobName}Trigger{weekDay}{num}", jobGroup)
                        .WithCronSchedule(cron)
                        .ForJob(jobDef)
                        .Build();
                    triggersList.Add(cronTrigger);
                    num++;
                }
                jobs.Add(jobDef, triggersList);
                // replace = true lets an already stored job and triggers with the same keys be
                // overwritten instead of failing.
                await scheduler.ScheduleJobs(jobs, true);
                logger.Debug($"job {jobName} was Sсheduled by SyncCycleType = Time {additionalInfo}");
            }
            else
            {
                logger.Error($"job {jobName} will not be scheduled, because got Cycle == null {additionalInfo}");
            }
        }

        /// <summary>
        /// Fires every 30 seconds from now. No existing job is deleted first, so the job key must
        /// not be stored in this scheduler yet.
        /// </summary>
        public static async Task ScheduleRegistrationJob(IConfigurationRoot config, LdapAgentConfig agentConfig, Logger logger)
        {
            var scheduler = await JobsSchedulingLogic.GetScheduler("SchedulerRegisterJob");

            // A new service provider is built on each call and handed to the job factory; the
            // factory is set before Start so the first firing already uses it.
            var serviceCollection = new ServiceCollection();
            serviceCollection.AddTransient<RegistrationJob>();
            serviceCollection.AddTransient<IHttpHelper, HttpHelper>();
            var container = serviceCollection.BuildServiceProvider();

            scheduler.JobFactory = new RegistrationJobFactory(container);
            await scheduler.Start();

            var jobName = "RegisterJob";
            var jobGroup = "GroupRegister";

            var jobData = new JobDataMap();
            jobData.Put("lcConfigObj", agentConfig);
            jobData.Put("config", config);
            jobData.Put("logger", logger);
            var job = JobBuilder.Create<RegistrationJob>().WithIdentity(jobName, jobGroup)
                .UsingJobData(jobData).Build();

            var trigger = TriggerBuilder.Create().WithIdentity(jobName + "Trigger", jobGroup).StartNow()
                .WithSimpleSchedule(x => { x.WithIntervalInSeconds(30).RepeatForever(); }).Build();

            await scheduler.ScheduleJob(job, trigger);

            logger.Info("job " + jobName + " scheduled");
        }


        /// <summary>
        /// Same pattern as registration, but the interval comes from LdapCheckIntervalSec through
        /// Convert.ToInt32, and any stored job of the same key is replaced so a repeated call
        /// applies the current interval.
        /// </summary>
        public static async Task ScheduleLdapCheckJob(IConfigurationRoot config, LdapAgentConfig agentConfig, Logger logger)
        {
            var scheduler = await JobsSchedulingLogic.GetScheduler("SchedulerLdapCheckJob");

            var serviceCollection = new ServiceCollection();
            serviceCollection.AddTransient<LdapCheckJob>();
            serviceCollection.AddTransient<IHttpHelper, HttpHelper>();
            var container = serviceCollection.BuildServiceProvider();

            scheduler.JobFactory = new LdapCheckJobFactory(container);
            await scheduler.Start();

            var jobName = "LdapCheckJob";
            var jobGroup = "GroupLdapCheck";

            var jobData = new JobDataMap();
            jobData.Put("lcConfigObj", agentConfig);
            jobData.Put("config", config);
            jobData.Put("logger", logger);
            var confObj = new AgentConfigApp(config);
            var job = JobBuilder.Create<LdapCheckJob>().WithIdentity(jobName, jobGroup)
                .UsingJobData(jobData).Build();

            var trigger = TriggerBuilder.Create().WithIdentity(jobName + "Trigger", jobGroup).StartNow()
                .WithSimpleSchedule(x => { x.WithIntervalInSeconds(Convert.ToInt32(confObj.LdapCheckIntervalSec)).RepeatForever(); }).Build();

            var isExisting = await scheduler.CheckExists(new JobKey(jobName, jobGroup));
            if (isExisting)
            {
                await scheduler.DeleteJob(new JobKey(jobName, jobGroup));
            }
            await scheduler.ScheduleJob(job, trigger);

            logger.Info("job " + jobName + " scheduled");
        }

        /// <summary>
        /// Same pattern with the SyncNowMonitoringJobIntervalSec interval; an existing job is
        /// deleted before scheduling again.
        /// </summary>
        public static async Task ScheduleSyncNowMonitoringJob(IConfigurationRoot config, LdapAgentConfig agentConfig, Logger logger)
        {
            var scheduler = await JobsSchedulingLogic.GetScheduler("SchedulerSyncNowMonitoringJob");

            var serviceCollection = new ServiceCollection();
            serviceCollection.AddTransient<SyncNowMonitoringJob>();
            serviceCollection.AddTransient<IHttpHelper, HttpHelper>();
            var container = serviceCollection.BuildServiceProvider();

            scheduler.JobFactory = new SyncNowMonitoringJobFactory(container);
            await scheduler.Start();

            var jobName = "SyncNowMonitoringJob";
            var jobGroup = "GroupSyncNowMonitoring";

            var jobData = new JobDataMap();
            jobData.Put("lcConfigObj", agentConfig);
            jobData.Put("config", config);
            jobData.Put("logger", logger);
            var confObj = new AgentConfigApp(config);
            var job = JobBuilder.Create<SyncNowMonitoringJob>().WithIdentity(jobName, jobGroup)
                .UsingJobData(jobData).Build();

            var trigger = TriggerBuilder.Create().WithIdentity(jobName + "Trigger", jobGroup).StartNow()
                .WithSimpleSchedule(x => { x.WithIntervalInSeconds(Convert.ToInt32(confObj.SyncNowMonitoringJobIntervalSec)).RepeatForever(); }).Build();

            var isExisting = await scheduler.CheckExists(new JobKey(jobName, jobGroup));
            if (isExisting)
            {
                await scheduler.DeleteJob(new JobKey(jobName, jobGroup));
            }
            await scheduler.ScheduleJob(job, trigger);

            logger.Info("job " + jobName + " scheduled");
        }

        /// <summary>
        /// Adds one sync job for a sync definition and records it in sjList, which is persisted at
        /// the end whatever path is taken. Returns true only on the sync-now path, even when
        /// workWithShedule is false and nothing is scheduled; the cycle path returns false.
        /// </summary>
        public static async Task<bool> AddLdapSyncJob(SyncDef syncDef, LdapAgentConfig lcConfig, List<SyncJobDataExt> sjList, bool workWithShedule,
            IConfigurationRoot config, Logger logger, SyncJobData syncJobData, bool considerSyncNow)
        {
            var res = false;
            var jobName = $"job{syncDef.SyncDefId}";
            // Sync-now jobs for one entity get their own name, e.g. SyncDefId 5 and EntityId 12
            // give "job5_12", while EntityId 0 keeps "job5", the same name as the cycle job. This
            // line reads syncJobData without a null check, so it must be non-null when
            // considerSyncNow is true.
            if(considerSyncNow && syncJobData.EntityId != 0)
            {
                jobName = $"job{syncDef.SyncDefId}_{syncJobData.EntityId}";
            }
            var jobGroup = "GroupSyncDefJobs";
            var jobData = new JobDataMap();
            jobData.Put("config", config);
            // A null lcConfig or syncJobData falls back to 0 or an empty string in the record.
            var agentId = lcConfig?.AgentId ?? 0;

            var sjDataExtInit = new SyncJobDataExt()
            {
                SyncDefinition = syncDef,
                JobName = jobName,
                IsSyncNowJob = considerSyncNow,
                AgentId = agentId,
                SyncDefData = syncDef,
                JobId = syncJobData?.JobId ?? 0,
                EntityId = syncJobData?.EntityId ?? 0,
                EntityLdapUniqueId = syncJobData?.EntityLdapUniqueId ?? String.Empty
            };
            // The record is added before any scheduling and stays in the list even when no job
            // ends up scheduled.
            sjList.Add(sjDataExtInit);
            jobData.Put("sjDataExtInit", sjDataExtInit);
            jobData.Put("logger", logger);
            jobData.Put("considerSyncNow", considerSyncNow);

            // The first call creates the sync-jobs scheduler with the configured thread count;
            // each call resets its job factory and calls Start again.
            var scheduler = await GetScheduler("SchedulerLdapSyncJobs");

            var serviceCollection = new ServiceCollection();
            serviceCollection.AddTransient<LdapSyncJob>();
            serviceCollection.AddTransient<IHttpHelper, HttpHelper>();
            var container = serviceCollection.BuildServiceProvider();

            scheduler.JobFactory = new SyncJobFactory(container);
            await scheduler.Start();

            var jobDef = JobBuilder.Create<LdapSyncJob>().WithIdentity(jobName, jobGroup)
                .UsingJobData(jobData).Build();

            var additionalInfo = "in JobsSchedulingLogic.AddJob as new job got from server";
            if (considerSyncNow)
            {
                // A trigger with no schedule fires once, immediately.
                var triggerDef = TriggerBuilder.Create().WithIdentity(jobName + "Trigger", jobGroup).StartNow().Build();
                // With workWithShedule false the trigger is built but never stored; only the
                // record and result change.
                if (workWithShedule)
                {
                    var isExistingjob = await scheduler.CheckExists(new JobKey(jobName, jobGroup));
                    if (isExistingjob == true)
                    {
                        await scheduler.DeleteJob(new JobKey(jobName, jobGroup));
                    }
                    await scheduler.ScheduleJob(jobDef, triggerDef);

                    logger.Info("job " + jobName + " was Sсheduled by SyncNow " + additionalInfo);
                }
                res = true;
            }
            else
            {
                await JobsSchedulingLogic.ScheduleJobByCycle(syncDef, scheduler, jobName, jobGroup, jobDef, additionalInfo, logger);
            }

            AgentCacheWorker.SaveSyncJobData(sjList, logger);
            return res;
        }

        /// <summary>
        /// Refreshes existing records to the new sync definition and reschedules them. ToList
        /// snapshots sjListExists first, so the RemoveAll and Add on sjList below do not disturb
        /// enumeration if it is a query over that list.
        /// </summary>
        public static async Task UpdateLdapSyncJobs(IEnumerable<SyncJobDataExt> sjListExists, SyncDef syncDef, List<SyncJobDataExt> sjList, 
            IConfigurationRoot config, Logger logger, bool considerSyncNow)
        {
            foreach (var sjObj in sjListExists.ToList())
            {
                sjObj.SyncDefinition = syncDef;
                sjObj.SyncDefData = syncDef;
                // Finished records return to Scheduled; other statuses are kept.
                if (sjObj.Status == SyncJobStatus.Finished)
                {
                    sjObj.Status = SyncJobStatus.Scheduled;
                }
                // Every entry with this job name is dropped, whatever its sync-now flag, so
                // exactly one copy, the refreshed one, stays.
                sjList.RemoveAll(s => s.JobName == sjObj.JobName);
                sjList.Add(sjObj);
                await RescheduleExistingLdapSyncJob(sjObj, syncDef, config, logger, considerSyncNow);
            }
            // Written after all reschedules, so the persisted list is sjList as rebuilt here.
            AgentCacheWorker.SaveSyncJobData(sjList, logger);
        }

        /// <summary>
        /// Deleting the job key also removes all its triggers. The list is persisted after each
        /// single removal.
        /// </summary>
        private static async Task RemoveLdapSyncJob(IScheduler scheduler, SyncJobDataExt sjObj, bool workWithSchedule,
            List<SyncJobDataExt> sjList, Logger logger, string typeResponse)
        {
            if (workWithSchedule)
            {
                // Cycle and sync-now jobs with EntityId 0 share a name such as "job5", so this
                // delete removes whichever of them is stored under that key.
                await scheduler.DeleteJob(new JobKey(sjObj.JobName, "GroupSyncDefJobs"));
            }

            // Only the list entries matching this job name and sync-now flag are removed.
            sjList.RemoveAll(s => s.JobName == sjObj.JobName && s.IsSyncNowJob == sjObj.IsSyncNowJob);
            logger.Info("job " + sjObj.JobName + " was deleted from scheduler, because wasn't in server " + typeResponse);
            AgentCacheWorker.SaveSyncJobData(sjList, logger);
        }

        /// <summary>
        /// Drops cycle (non-sync-now) jobs whose SyncDefId no longer appears in the response; an
        /// empty Items list removes all of them.
        /// </summary>
        public static async Task RemoveLdapSyncJobsFromSyncDefResponse(SyncDefListResponse syncDefListResponse, List<SyncJobDataExt> sjList, 
            bool workWithSchedule, Logger logger)
        {
            var scheduler = await GetScheduler("SchedulerLdapSyncJobs");
            var sjListWithoutSyncNow = sjList.Where(s => s.IsSyncNowJob == false).ToList();
            // Iterates a copy because RemoveLdapSyncJob removes entries from sjList.
            foreach (var sjObj in sjListWithoutSyncNow.ToList())
            {
                var syncDefExists = syncDefListResponse.Items.Where(s => s.SyncDefId == sjObj.SyncDefId);
                if (!syncDefExists.Any())
                {
                    await RemoveLdapSyncJob(scheduler, sjObj, workWithSchedule, sjList, logger, "SyncDefResponse");
                }
            }
        }

        /// <summary>
        /// Drops sync-now jobs the server no longer lists; only records with IsSyncNowJob true are
        /// checked.
        /// </summary>
        public static async Task RemoveLdapSyncJobsFromSyncNowJobsResponse(SyncNowJobsResponse syncNowJobsResponse, List<SyncJobDataExt> sjList, 
            bool workWithSchedule, Logger logger)
        {
            var scheduler = await GetScheduler("SchedulerLdapSyncJobs");
            var sjListSyncNowOnly = sjList.Where(s => s.IsSyncNowJob == true).ToList();
            foreach (var sjObj in sjListSyncNowOnly.ToList())
            {
                IEnumerable<SyncJobData> syncNowJobsExists;
                // Entity-specific jobs must match on SyncDefId and EntityId, e.g. a record for
                // 5/12 survives only if the response holds a job 5 with entity 12; EntityId 0
                // matches on SyncDefId alone.
                if (sjObj.EntityId != 0)
                {
                    syncNowJobsExists = syncNowJobsResponse.Jobs.Where(s => s.SyncDefId == sjObj.SyncDefId && s.EntityId == sjObj.EntityId);
                }
                else
                {
                    syncNowJobsExists = syncNowJobsResponse.Jobs.Where(s => s.SyncDefId == sjObj.SyncDefId);
                }

                if (!syncNowJobsExists.Any())
                {
                    await RemoveLdapSyncJob(scheduler, sjObj, workWithSchedule, sjList, logger, "SyncNowJobsResponse");
                }
            }
        }
        /// <summary>
        /// Gives an existing sync job new triggers, or creates the job if the scheduler does not
        /// hold it. Stored jobs are found by name within groups matched by "GroupSyncDefJobs".
        /// </summary>
        public static async Task RescheduleExistingLdapSyncJob(SyncJobDataExt syncJobDataExt, SyncDef syncDef, IConfigurationRoot config, Logger logger, bool considerSyncNow)
        {
            var jobName = syncJobDataExt.JobName;
            var scheduler = await GetScheduler("SchedulerLdapSyncJobs");
            var groupMatcher =
                GroupMatcher<JobKey>.GroupContains("GroupSyncDefJobs");
            var jobKeys = scheduler.GetJobKeys(groupMatcher);
            var additionalInfo = "in JobsSchedulingLogic.RescheduleExistingLdapSyncJob";
            var jobGroup = "GroupSyncDefJobs";

            if (jobKeys.Result.Count(key => key.Name == jobName) > 0)
            {
                foreach (var jobKey in jobKeys.Result)
                {
                    if (jobKey.Name == jobName)
                    {
                        // The detail is fetched before unscheduling: jobs built here are not
                        // durable, so Quartz deletes the job once its last trigger is removed, and
                        // this copy is what gets scheduled again.
                        var jobDef = await scheduler.GetJobDetail(jobKey);
                        var oldTriggers = scheduler.GetTriggersOfJob(jobKey);
                        // ToList takes the trigger list before unscheduling starts changing it.
                        foreach(var trigger in oldTriggers.Result.ToList())
                        {
                            await scheduler.UnscheduleJob(trigger.Key);
                        }
                        var newTriggerGuid = Guid.NewGuid().ToString();
                        var triggerNameBuilder = $"{jobName}Trigger_{newTriggerGuid}";
                        if (considerSyncNow)
                        {
                            // A one-shot trigger with a fresh GUID name fires the sync
                            // immediately.
                            var trigger = TriggerBuilder.Create().WithIdentity(triggerNameBuilder, jobGroup).StartNow().Build();
                            await scheduler.ScheduleJob(jobDef, trigger);

                            logger.Info("job " + jobName + " was Sсheduled by SyncNow " + additionalInfo);
                        }
                        else
                        {
                            // With the job already gone, ScheduleJobByCycle finds no existing key
                            // and stores the detail with new cycle triggers.
                            await ScheduleJobByCycle(syncDef, scheduler, jobName, jobGroup, jobDef, additionalInfo, logger);
                        }
                    }
                }
            } 
            else
            {
                // This branch always schedules by cycle; considerSyncNow only selects which cached
                // records are marked Scheduled.
                logger.Debug($"Defined job {jobName} was not in existed schedule, will be scheduled as new");
                var jobData = new JobDataMap();
                jobData.Put("config", config);
                jobData.Put("sjDataExtInit", syncJobDataExt);
                jobData.Put("logger", logger);
                jobData.Put("considerSyncNow", false);
                var job = JobBuilder.Create<LdapSyncJob>().WithIdentity(jobName, jobGroup)
                    .UsingJobData(jobData).Build();
                // Reads the stored list afresh rather than using any list held by a caller.
                var sjListInitial = AgentCacheWorker.GetSyncJobData();
                foreach(var record in sjListInitial.Where(s=>s.JobName == jobName && s.IsSyncNowJob == considerSyncNow).ToList())
                {
                    record.Status = SyncJobStatus.Scheduled;
                }
                AgentCacheWorker.SaveSyncJobData(sjListInitial, logger);

                await ScheduleJobByCycle(syncDef, scheduler, jobName, jobGroup, job, additionalInfo, logger);
            }
        }

        /// <summary>
        /// Builds a separate scheduler without an instance name, resolves LdapSyncJob through
        /// SyncJobFactory, and schedules a "myJob" in "group1" with no job data.
        /// </summary>
        public async Task DemoSchedulerJobWithDependencyInjectionAsync()
        {
            var properties = new NameValueCollection
            {
                {"quartz.serializer.type", "binary"}
            };

            var factory = new StdSchedulerFactory(properties);
            var sched = await factory.GetScheduler();

            var serviceCollection = new ServiceCollection();
            serviceCollection.AddTransient<LdapSyncJob>();
            serviceCollection.AddTransient<BravaTia.Ldap.Agent.Workers.NovellDirectoryWorker>();
            var container = serviceCollection.BuildServiceProvider();

            sched.JobFactory = new SyncJobFactory(container);
            await sched.Start();

            var job = JobBuilder.Create<LdapSyncJob>()
                .WithIdentity("myJob", "group1")
                .Build();

            // Trigger the job to run now, and then repeat every 60 seconds
            var trigger = TriggerBuilder.Create()
                .WithIdentity("myTrigger", "group1")
                .StartNow()
                .WithSimpleSchedule(x => x
                    .WithIntervalInSeconds(60)
                    .RepeatForever())
                .Build();

            await sched.ScheduleJob(job, trigger);
        }

        /// <summary>
        /// Turns the first interval's UTC start time into a local DateTime for the next start. A
        /// non-interval cycle is only warned about and still converted.
        /// </summary>
        public static DateTime IntervalSyncTimeToLocal(SyncDef syncDef, ILogger logger)
        {
            if(syncDef.Cycle.Type != SyncCycleType.Interval)
            {
                logger.Warn($"IntervalSyncTimeToLocal method accepts only Sync Definitions with interval cycle type. Sync Def Id: {syncDef.SyncDefId}");
            }
            var scheduledTimeUtc = DateTime.Parse($"{syncDef.Cycle.Intervals[0].StartTimeHours}:{syncDef.Cycle.Intervals[0].StartTimeMinutes}");
            var scheduledTimeUtcWithKind = DateTime.SpecifyKind(scheduledTimeUtc, DateTimeKind.Utc);
            var scheduledTimeLocal = scheduledTimeUtcWithKind.ToLocalTime();
            // A UTC offset is at most 14 hours, so the local date differs from the UTC date by -1,
            // 0 or 1 day.
            var dayDiff = (scheduledTimeLocal.Date - scheduledTimeUtcWithKind.Date).Days;
            // Local time fell on the next day, e.g. 23:00 UTC at UTC+3 gives 02:00 tomorrow; if
            // the local clock is still before 02:00, the start moves back one day to today.
            if(dayDiff == 1)
            {
                if (DateTime.Now.TimeOfDay < scheduledTimeLocal.TimeOfDay)
                {
                    scheduledTimeLocal = scheduledTimeLocal.Subtract(new TimeSpan(1, 0, 0, 0));
                }
            }
            // Same day, e.g. 08:00 UTC at UTC+2 gives 10:00; at 11:00 local the start is already
            // past, so it moves to tomorrow.
            if (dayDiff == 0)
            {
                if (DateTime.Now.TimeOfDay > scheduledTimeLocal.TimeOfDay)
                {
                    scheduledTimeLocal = scheduledTimeLocal.AddDays(1);
                }
            }

            return scheduledTimeLocal;
        }
        /// <summary>
        /// Moves a 1–7 week day by the local versus UTC date difference, wrapping at both ends.
        /// Example: diff 1 turns 7 into 1, and diff -1 turns 1 into 7; a zero difference returns
        /// the input unchanged.
        /// </summary>
        private static int CalculateJobWeekDay(int weekDay, DateTime scheduledTimeUtc, DateTime scheduledTimeLocal)
        {
            var diff = (scheduledTimeLocal.Date - scheduledTimeUtc.Date).Days;
            if(diff == 0)
            {
                return weekDay;
            }
            else if(diff < 0)
            {
                // diff is -1 for real offsets, so one pass subtracts one day and wraps 0 to 7.
                for (int i = diff; i < 0; i++)
                {
                    weekDay = weekDay + i;
                    if (weekDay < 1)
                    {
                        weekDay = 7;
                    }
                }
            }
            else if(diff > 0)
            {
                // diff is 1 for real offsets, so one pass adds one day and wraps 8 to 1.
                for (int i = diff; i > 0; i--)
                {
                    weekDay = weekDay + i;
                    if (weekDay > 7)
                    {
                        weekDay = 1;
                    }
                }
            }
            return weekDay;
        }
    }
}
