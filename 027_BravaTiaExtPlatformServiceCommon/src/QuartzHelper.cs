/*
 * Wraps Quartz to schedule, trigger, check and delete jobs, with one scheduler per job name. Each
 * method gets its scheduler through GetJobScheduler, which names the scheduler after the job key's
 * name. StdSchedulerFactory hands back the instance it already holds under that name, so calls for
 * the same job reach the same scheduler. Time and cron strings become triggers named like the job,
 * and scheduling clears that scheduler before adding the job.
 */
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Quartz;
using Quartz.Impl;
using Quartz.Spi;
using Serilog;

namespace BravaTia.ExtPlatformService.Common
{
    public static class QuartzHelper
    {
        public static async Task SchedulerJobAsync(IJobFactory jobFactory, IJobDetail job, ITrigger trigger)
        {
            var scheduler = await GetJobScheduler(job);
            // The factory is set before Start, so the scheduler builds job instances through it.
            scheduler.JobFactory = jobFactory;

            // Clear removes every job and trigger in this scheduler, so scheduling again replaces
            // the earlier schedule instead of clashing on the same identity.
            await scheduler.Clear();
            await scheduler.Start();

            await scheduler.ScheduleJob(job, trigger);
        }

        public static async Task TriggerJobAsync(IJobFactory jobFactory, IJobDetail job, JobDataMap dataMap)
        {
            IScheduler scheduler = await GetJobScheduler(job);
            scheduler.JobFactory = jobFactory;

            try
            {
                // A missing job is only logged; the caller gets no exception and nothing runs.
                if (await JobExists(job))
                {
                    Log.Information("TriggerJobAsync. Triggering Sync job with key: " + job.Key.Name);
                    // The data map travels with this single firing.
                    await scheduler.TriggerJob(new JobKey(job.Key.Name, job.Key.Group), dataMap);
                }
                else
                    Log.Error("TriggerJobAsync error. Job " + job.Key.Name + " does not exist");
            }
            catch (Exception ex)
            {
                Log.Error("TriggerJobAsync error: " + ex.Message);
                throw;
            }
            
        }

        public static async Task<bool> JobExists(IJobDetail job)
        {
            IScheduler scheduler = await GetJobScheduler(job);
            var jobKey = new JobKey(job.Key.Name, job.Key.Group);
            return await scheduler.CheckExists(jobKey);
        }

        public static CronScheduleBuilder GetSyncTimeBuilder(string timeString)
        {
            try
            {
                // Expects hours and minutes separated by a colon, so "14:30" gives a daily trigger
                // at 14:30. A missing part or a non-numeric value throws, and the exception is
                // logged and rethrown.
                var partTime = timeString.Split(':');
                return CronScheduleBuilder.DailyAtHourAndMinute(
                    int.Parse(partTime[0]),
                    int.Parse(partTime[1]));
            }
            catch (Exception e)
            {
                Log.Error("Error GetSyncTimeBuilder: " + e.Message);
                throw;
            }
        }

        public static async Task StopJalderenSyncScheduler<T>(string jobName,
            string groupName =
                "group1") where T : IJob
        {
            try
            {
                // The job detail is built only to carry the key to delete and to select the
                // scheduler named after jobName. Failures are logged and swallowed.
                var job = JobBuilder.Create<T>()
                    .WithIdentity(jobName, groupName)
                    .Build();
                await DeleteSchedulerJob(job);
            }
            catch (Exception e)
            {
                Log.Error("Error StopJalderenSyncScheduler: " + e.Message);
            }
        }

        public static async Task SchedulerJob(IJobFactory jobFactory, IJobDetail jobDetail, string jobName,
            string timeString, string groupName = "group1")
        {
            try
            {
                // The trigger takes the job's name and group, which is group1 by default.
                var trigger = TriggerBuilder.Create()
                    .WithIdentity(jobName, groupName)
                    .WithSchedule(GetSyncTimeBuilder(timeString))
                    .Build();

                await SchedulerJobAsync(jobFactory, jobDetail, trigger);
            }
            catch (Exception e)
            {
                Log.Error("Error SchedulerJob: " + e.Message);
                throw;
            }
        }

        public static async Task SchedulerJobByCron(IJobFactory jobFactory, IJobDetail jobDetail, string jobName,
            string cronString, string groupName = "group1")
        {
            try
            {
                // The cron expression uses Quartz format; an invalid one throws here, and the
                // exception is logged and rethrown.
                var trigger = TriggerBuilder.Create()
                    .WithIdentity(jobName, groupName)
                    .WithCronSchedule(cronString)
                    .Build();

                await SchedulerJobAsync(jobFactory, jobDetail, trigger);
            }
            catch (Exception e)
            {
                Log.Error("Error SchedulerJob: " + e.Message);
                throw;
            }
        }

        public static bool IsValidTime(string timeString)
        {
            // Any string that DateTime.TryParse accepts in the current culture passes. So "2:30
            // PM" is valid here, yet it fails int.Parse in GetSyncTimeBuilder.
            return DateTime.TryParse(timeString, out _);
        }

        public static async Task<IScheduler> GetJobScheduler(IJobDetail job)
        {
            var factory = new StdSchedulerFactory(GetNameValueCollection(job));

            // get a scheduler
            return await factory.GetScheduler();
        }

        private static async Task DeleteSchedulerJob(IJobDetail job)
        {
            var scheduler = await GetJobScheduler(job);
            await scheduler.DeleteJob(job.Key);
        }

        private static NameValueCollection GetNameValueCollection(IJobDetail job)
        {
            // The instance name is the job key name, so jobs with the same name in different
            // groups share one scheduler.
            return new NameValueCollection()
            {
                {"quartz.serializer.type", "binary"},
                {"quartz.scheduler.instanceName", $"{job.Key.Name}"}
            };
        }
    }
}
