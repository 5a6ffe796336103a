/*
 * Reads and edits the Hangfire recurring-job registry through the static JobStorage.Current, so
 * Hangfire storage must be configured before any of these helpers run. The lookup methods copy
 * each stored recurring-job record into a JobInfoDto, mapping its last execution time and state to
 * the LastSync fields. The AddOrUpdateJob extensions register an IJob type whose ExecuteAsync runs
 * on a cron schedule, and they return the manager so calls can be chained. The removal helpers
 * list the recurring jobs first, then delete them by id.
 */
using System.Linq.Expressions;

using Hangfire;
using Hangfire.Storage;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Jobs;
using System.Collections.Generic;

using BravaTia.CloudBrokerAgent.Application.Common.Models;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Common.Extensions.HangFireExtension;

public static class HangFireExtension
{
    /// <summary>
    /// Searches the recurring-job list for an exact, case-sensitive id match and returns null when
    /// no job has that id.
    /// </summary>
    public static JobInfoDto GetJobInfo(string jobId)
    {
        var recurringJobs = JobStorage.Current.GetConnection().GetRecurringJobs();

        var jobInfo = recurringJobs.Find(x => x.Id == jobId);

        if (jobInfo is not null)
        {
            return new JobInfoDto
            {
                JobId = jobId,
                CreatedAt = jobInfo.CreatedAt,
                NextExecution = jobInfo.NextExecution,
                LastSyncStatus = jobInfo.LastJobState,
                LastSync = jobInfo.LastExecution
            };
        }

        return null;
    }

    public static IRecurringJobManager AddOrUpdateJob<TJob>(
        this IRecurringJobManager manager,
        string cronExpression,
        TimeZoneInfo timeZone = null) where TJob : IJob
    {
        // A null time zone falls back to UTC, so a cron of "0 2 * * *" fires at 02:00 UTC.
        var recurringJobOptions = new RecurringJobOptions { TimeZone = timeZone ?? TimeZoneInfo.Utc };

        manager.AddOrUpdate<TJob>(
            typeof(TJob).Name,
            x => x.ExecuteAsync(),
            cronExpression,
            options: recurringJobOptions
        );

        return manager;
    }

    /// <summary>
    /// Takes an id from the caller, so one job type can be scheduled several times under different
    /// ids and crons.
    /// </summary>
    public static IRecurringJobManager AddOrUpdateJob<TJob>(
        this IRecurringJobManager manager,
        string recurringJobId,
        string cronExpression,
        TimeZoneInfo timeZone = null) where TJob : IJob
    {
        var recurringJobOptions = new RecurringJobOptions { TimeZone = timeZone ?? TimeZoneInfo.Utc };

        manager.AddOrUpdate<TJob>(
            recurringJobId,
            x => x.ExecuteAsync(),
            cronExpression,
            options: recurringJobOptions
        );

        return manager;
    }

    public static List<JobInfoDto> GetAllJobInfos()
    {
        var recurringJobs = JobStorage.Current.GetConnection().GetRecurringJobs();
        var result = new List<JobInfoDto>();

        foreach (var job in recurringJobs)
        {
            result.Add(new JobInfoDto
            {
                JobId = job.Id,
                CreatedAt = job.CreatedAt,
                NextExecution = job.NextExecution,
                LastSyncStatus = job.LastJobState,
                LastSync = job.LastExecution
            });
        }

        return result;
    }

    public static int RemoveAllJobs()
    {
        var recurringJobs = JobStorage.Current.GetConnection().GetRecurringJobs();
        // The count is taken before deletion, so it counts the jobs listed even if one vanishes
        // meanwhile, because RemoveIfExists does not fail on a missing id.
        int count = recurringJobs.Count;
        var manager = new RecurringJobManager();

        foreach (var job in recurringJobs)
        {
            manager.RemoveIfExists(job.Id);
        }

        return count;
    }

    /// <summary>
    /// The predicate receives each job id; for example, id =&gt; id.StartsWith("Sync") removes only
    /// the matching jobs and returns how many matched.
    /// </summary>
    public static int RemoveJobs(Func<string, bool> predicate)
    {
        var recurringJobs = JobStorage.Current.GetConnection().GetRecurringJobs();
        var manager = new RecurringJobManager();
        int removed = 0;

        foreach (var job in recurringJobs)
        {
            if (predicate(job.Id))
            {
                manager.RemoveIfExists(job.Id);
                removed++;
            }
        }

        return removed;
    }
}
