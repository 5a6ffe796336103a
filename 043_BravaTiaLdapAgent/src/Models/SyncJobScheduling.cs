/*
 * Queues LDAP sync jobs that cannot run yet and later hands them back to the Quartz scheduler. A
 * job context is queued once per job name. When the queue is drained, serial mode starts one job
 * and parallel mode starts every queued job, each rebuilt under its key with an immediate trigger.
 * RescheduleJob clears a finished job's triggers and, unless it was a sync-now run, schedules its
 * next cycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using Quartz;
using Quartz.Impl.Matchers;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.SyncDefinition;
using BravaTia.Ldap.Agent.Jobs;
using BravaTia.Ldap.Agent;
using BravaTia.Ldap.Agent.Models;

namespace BravaTia.Ldap.Agent.Models
{
    public class SyncJobScheduling
    {
        public static void AddJobToQueue(IJobExecutionContext context, string currentExecutingJobName, Logger logger)
        {
            KeyValuePair<string, IJobExecutionContext> jobInfo = new KeyValuePair<string, IJobExecutionContext>(currentExecutingJobName, context);
            // The queue is scanned by job name, so a second context for a name already queued is
            // dropped and the first one stays.
            if (Program.LdapSyncJobsQueue.Count(s => s.Key == jobInfo.Key) == 0)
            {
                Program.LdapSyncJobsQueue.Enqueue(jobInfo);
                logger.Info("job " + currentExecutingJobName + " added to Queue");
            }
            else
            {
                logger.Info("job " + currentExecutingJobName + " already exists in Queue and will not be added");
            }

            if (Program.LdapSyncJobsQueue.Count > 0)
            {
                string jobsInQueue = string.Join("; ", Program.LdapSyncJobsQueue.Select(p => p.Key));
                logger.Info("jobs in Queue: " + jobsInQueue);
            }
        }

        public static async Task StartImmediatelyJobFromQueue(IScheduler scheduler, IJobExecutionContext context, string jobName, Logger logger)
        {
            // The merged map of the queued context becomes the new job's data, so the job and
            // trigger data of the original run carry over.
            JobDataMap jdm = context.MergedJobDataMap;
            string jobGroup = "GroupSyncDefJobs";
            jdm.Put("logger", logger);
            IJobDetail jobDef = JobBuilder.Create<LdapSyncJob>()
                .WithIdentity(jobName, jobGroup)
                .UsingJobData(jdm)
                .Build();

            ITrigger triggerDef = TriggerBuilder.Create()
            .WithIdentity(jobName + "Trigger", jobGroup)
            .StartNow()
            .Build();

            // Quartz refuses to schedule a job whose key already exists, so the old definition is
            // deleted first together with its triggers.
            if (await scheduler.CheckExists(new JobKey(jobName, jobGroup)))
            {
                await scheduler.DeleteJob(new JobKey(jobName, jobGroup));
            }
            await scheduler.ScheduleJob(jobDef, triggerDef);
            logger.Info("Job " + jobName + " started from Queue");
        }

        public static async Task StartJobsFromQueueIfNeed(LdapAgentConfig lcConfig, IScheduler scheduler, Logger logger)
        {
            if (lcConfig.AllowParallel != true)
            {
                if (Program.LdapSyncJobsQueue.Count > 0)
                {
                    // Serial mode starts at most one queued job per call; the next one waits for a
                    // later call.
                    if (Program.LdapSyncJobsQueue.TryDequeue(out KeyValuePair<string, IJobExecutionContext> jobInfo))  //try set next job from queue to scheduler
                    {
                        if (scheduler != null)
                        {
                            await SyncJobScheduling.StartImmediatelyJobFromQueue(scheduler, jobInfo.Value, jobInfo.Key, logger);
                        }
                    }
                }
            }
            else
            {
                // Enumerating a snapshot lets TryDequeue shrink the live queue inside the loop.
                foreach (KeyValuePair<string, IJobExecutionContext> queueItem in Program.LdapSyncJobsQueue.ToList())
                {
                    logger.Info("Trying to start all jobs from Queue, because was set AllowParallel mode");
                    if (Program.LdapSyncJobsQueue.TryDequeue(out KeyValuePair<string, IJobExecutionContext> jobInfo))
                    {
                        // With a null scheduler a dequeued job is not started and is not put back
                        // in the queue.
                        if (scheduler != null)
                        {
                            await SyncJobScheduling.StartImmediatelyJobFromQueue(scheduler, jobInfo.Value, jobInfo.Key, logger);
                        }
                        // Entries are removed by the queue key alone, so only entries whose stored
                        // name equals it exactly are removed.
                        Program.CurrentJobsList.RemoveAll(c => c.JobName == jobInfo.Key);
                    }
                }
            }
        }

        public static async Task RescheduleJob(IScheduler scheduler, SyncDef syncDef, IJobExecutionContext context, SyncJobDataExt sjDataExt,
            string currentExecutingJobName, Boolean considerSyncNow, Logger logger)
        {
            string jobName = currentExecutingJobName;
            // GroupContains matches any group whose name includes this text, not only the exact
            // group.
            GroupMatcher<JobKey> groupMatcher = GroupMatcher<JobKey>.GroupContains("GroupSyncDefJobs");
            Task<IReadOnlyCollection<JobKey>> gm = scheduler.GetJobKeys(groupMatcher);
            string additionalInfo = "in LdapSyncJob -> SyncJobScheduling.RescheduleJob";
            foreach (var jobKey in gm.Result)
            {
                if (jobKey.Name == jobName)
                {
                    IJobDetail jobDef = await scheduler.GetJobDetail(jobKey);
                    Task<IReadOnlyCollection<ITrigger>> triggers = scheduler.GetTriggersOfJob(jobKey);
                    // All current triggers are removed. A sync-now job is then left without one,
                    // while other jobs are passed with the fetched detail to ScheduleJobByCycle.
                    foreach (var trigger in triggers.Result.ToList())
                    {
                        await scheduler.UnscheduleJob(trigger.Key);
                    }
                    string jobGroup = "GroupSyncDefJobs";
                    if (considerSyncNow)
                    {
                        logger.Debug("job " + currentExecutingJobName + " already executed and will not be rescheduled because it was SyncNow");
                    }
                    else
                    {
                        await JobsSchedulingLogic.ScheduleJobByCycle(syncDef, scheduler, jobName, jobGroup, jobDef, additionalInfo, logger);
                    }
                }
            }
        }

    }
}
