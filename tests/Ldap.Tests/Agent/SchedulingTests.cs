/*
 * Checks how the agent turns a sync definition's cycle into Quartz triggers for an LdapSyncJob,
 * how sync jobs started together are recorded in the agent's shared running-jobs list, and how a
 * start path is carried into the definition a job runs on. The first test builds a cycle,
 * schedules it through JobsSchedulingLogic on a named scheduler and reads the triggers back. The
 * second races four threads through SyncJobHelper against the static Program.CurrentJobsList. The
 * third passes a definition through GetSyncDefForJob.
 */
using BravaTia.Ldap.Agent.Jobs;
using BravaTia.Ldap.Agent.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.SyncDefinition;
using NLog;
using Quartz;
using Xunit;
using AgentProgram = BravaTia.Ldap.Agent.Program;

namespace Ldap.Tests.Agent;

/// <summary>A sync definition's cycle as the agent schedules its LdapSyncJob (times are the Service's, in UTC).</summary>
public class SchedulingTests
{
    /// <summary>
    /// Each row's array is flat triples of start hour, start minute and week day. The Interval row
    /// gives one interval at 03:15 repeating every 6 hours. The Time row gives two intervals, 22:30
    /// on week day 2 and 08:05 on week day 7, and passes 0 hours because only the day is checked
    /// for it.
    /// </summary>
    [Theory]
    [InlineData(SyncCycleType.Interval, new[] { 3, 15, 1 }, 6)]
    [InlineData(SyncCycleType.Time, new[] { 22, 30, 2, 8, 5, 7 }, 0)]
    public async Task Sync_job_is_scheduled_by_its_cycle(SyncCycleType type, int[] intervals, int intervalHours)
    {
        // Chunk(3) cuts the flat array into triples, so { 22, 30, 2, 8, 5, 7 } becomes [22, 30, 2]
        // and [8, 5, 7], giving two intervals.
        var cycle = new SyncCycle
        {
            Type = type,
            Intervals = intervals.Chunk(3).Select(i => new SyncCycleInterval { StartTimeHours = i[0], StartTimeMinutes = i[1], WeekDay = i[2], IntervalHours = intervalHours }).ToList()
        };
        var scheduler = await JobsSchedulingLogic.GetScheduler("AgentSchedulingTest");
        // A fresh job name gives each run its own job key on the scheduler named above.
        var name = "job" + Guid.NewGuid().ToString("N");
        var job = JobBuilder.Create<LdapSyncJob>().WithIdentity(name, JobsConstants.JobLdapSyncDefGroup).Build();

        await JobsSchedulingLogic.ScheduleJobByCycle(new SyncDef { SyncDefId = 5, Cycle = cycle }, scheduler, name, JobsConstants.JobLdapSyncDefGroup, job, "", LogManager.GetCurrentClassLogger());

        // Triggers are sorted by the day of their next UTC fire time so they can be zipped with
        // the intervals sorted by WeekDay. This relies on WeekDay following DayOfWeek order.
        var triggers = (await scheduler.GetTriggersOfJob(job.Key)).OrderBy(t => t.GetNextFireTimeUtc()!.Value.UtcDateTime.DayOfWeek).ToList();
        // One trigger is expected per interval.
        Assert.Equal(cycle.Intervals.Count, triggers.Count);
        foreach (var (trigger, interval) in triggers.Zip(cycle.Intervals.OrderBy(i => i.WeekDay)))
        {
            var next = trigger.GetNextFireTimeUtc()!.Value.UtcDateTime;
            // The first fire time must fall on the interval's start hour and minute, read in UTC.
            Assert.Equal((interval.StartTimeHours, interval.StartTimeMinutes), (next.Hour, next.Minute));
            // Interval cycles must give simple triggers repeating every IntervalHours; the cast
            // throws for any other trigger kind. For Time cycles WeekDay counts from 1, so 2 maps
            // to DayOfWeek 1 (Monday) and 7 maps to DayOfWeek 6 (Saturday).
            if (type == SyncCycleType.Interval)
                Assert.Equal(TimeSpan.FromHours(intervalHours), ((ISimpleTrigger)trigger).RepeatInterval);
            else
                Assert.Equal((DayOfWeek)(interval.WeekDay - 1), next.DayOfWeek);
        }
    }

    /// <summary>In sequential mode, of sync jobs fired at the same instant one is listed as running; the others see it and queue.</summary>
    [Fact]
    public void Of_sync_jobs_fired_together_one_is_listed_as_running()
    {
        // Two hundred rounds give the threads many interleavings to collide in.
        for (var round = 0; round < 200; round++)
        {
            // The list is static on Program and survives between rounds, so it is emptied before
            // each one.
            AgentProgram.CurrentJobsList.Clear();
            // The barrier holds all four threads until each has arrived, so their calls overlap.
            using var barrier = new Barrier(4);
            var jobs = Enumerable.Range(0, 4).Select(i => new Thread(() =>
            {
                barrier.SignalAndWait();
                // Every thread passes true, its own job name and the same guid string.
                SyncJobHelper.UpdateCurrentlyExecutingInList(true, "job" + i, "guid");
            })).ToList();
            jobs.ForEach(j => j.Start());
            jobs.ForEach(j => j.Join());
            // Exactly one entry must remain, whatever order the threads ran in.
            Assert.Single(AgentProgram.CurrentJobsList);
        }
    }

    /// <summary>A start path with a slash but no "OU=...," part is taken as it is; the job does not fail on it.</summary>
    [Fact]
    public void Start_path_with_a_slash_and_no_OU_part_is_kept()
    {
        // The slash sits inside the cn value after the server part, and the path has no "OU="
        // component.
        const string path = "LDAP://127.0.0.1:389/cn=Sales/EU,dc=bravatia,dc=test";
        var init = new SyncJobDataExt { SyncDefinition = new SyncDef { StartNodePath = path, Domain = new LdapDomain { Type = LdapServerType.OpenLdap } } };

        // Both out values are discarded, and the flag is passed as false.
        var syncDef = SyncJobHelper.GetSyncDefForJob(init, out _, out _, "job" + Guid.NewGuid().ToString("N"), false);

        // The returned definition must carry the path unchanged.
        Assert.Equal(path, syncDef.StartNodePath);
    }
}
