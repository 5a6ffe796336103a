/*
 * Extension methods on the Quartz IScheduler for the scheduling worker. They read a job's trigger
 * as a concrete type, find a customer's job of a given type by exact group and name, and remove a
 * job together with all its triggers.
 */
using Quartz;
using Quartz.Impl.Matchers;
using System.Linq;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Service.Workers

{
    public static class SchedulerExt
    {
        public static async Task<TTrigger> GetTrigger<TTrigger>(this IScheduler scheduler, JobKey jobKey)
        {
            var triggers = await scheduler.GetTriggersOfJob(jobKey);
            // Cast throws if a trigger is not a TTrigger, and First throws when the job has no
            // triggers.
            return triggers.Cast<TTrigger>().First(t => t != null);
        }
        /// <summary>
        /// Exact match on the customer's group name, so only that customer's job of the given name
        /// is returned.
        /// </summary>
        public static async Task<JobKey> GetJobKey<TJob>(this IScheduler scheduler, string customer)
        {
            var jobs = await scheduler.GetJobKeys(GroupMatcher<JobKey>.GroupEquals(JobKeys.GetGroupName(customer)));
            // Returns null when that customer's group holds no job of this type; callers treat
            // that as "not scheduled yet".
            return jobs.FirstOrDefault(j => j.Name == JobKeys.GetJobName<TJob>());
        }

        public static async Task CleanJob(this IScheduler scheduler, JobKey job)
        {
            var triggers = await scheduler.GetTriggersOfJob(job);
            // All of the job's triggers are unscheduled first, then the job is deleted.
            await scheduler.UnscheduleJobs(triggers.Select(t => t.Key).ToArray());
            await scheduler.DeleteJob(job);
        }
    }
}
