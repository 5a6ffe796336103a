/*
 * Schedules the service's two Quartz jobs: a keep-alive job that runs on a fixed interval whatever
 * the sync setting, and a sync job scheduled from the configured sync time, which can also be
 * fired on demand with connection details. Each scheduling path builds a new ServiceCollection
 * holding the three writable option objects plus whatever DependencyBinder registers. The
 * resulting provider goes to a job factory so the job can be constructed with its dependencies.
 * Both jobs live in "group1", and SetSyncJob saves the new settings, stops the existing sync job,
 * and reschedules it only when sync is enabled.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Quartz;
using BravaTia.ExtPlatformService.Common;
using BravaTia.ExtPlatformService.Common.Configuration;
using BravaTia.ExtPlatformService.Jobs;
using BravaTia.ExtPlatformService.Models.Configuration;
using BravaTia.ExtPlatformService.Models.Interface;
using BravaTia.ExtPlatformService.Models.BravaTia;
using BravaTia.ExtPlatformService.Models.Request;
using BravaTia.ExtPlatformService.Models.Response;

namespace BravaTia.ExtPlatformService.Workers;

public class ScheduledJobsWorker : IScheduledJobsWorker
{
    private readonly IWritableOptions<ExtPlatformServiceConfig> _mainConfig;
    private readonly IWritableOptions<KestrelConfig> _kestrelConfig;
    private readonly IWritableOptions<AuthConfig> _authConfig;

    public ScheduledJobsWorker(
        IWritableOptions<ExtPlatformServiceConfig> mainConfig,
        IWritableOptions<KestrelConfig> kestrelConfig,
        IWritableOptions<AuthConfig> authConfig)
    {
        _mainConfig = mainConfig;
        _kestrelConfig = kestrelConfig;
        _authConfig = authConfig;
    }

    public void RunJobs()
    {
        // Neither StartNew task is awaited, so RunJobs returns without waiting for either job to
        // be scheduled.
        if (_mainConfig.Value.EnableSync)
            Task.Factory.StartNew(SchedulerSyncJob);

        // started KeepAliveJob anyway so BravaTia will know Native service running
        Task.Factory.StartNew(SchedulerKeepAliveJob);
    }

    public async Task SetSyncJob(SchedulerRequest request)
    {
        // Settings are saved before the scheduler is touched, so they persist even if stopping or
        // rescheduling fails.
        _mainConfig.Update(opt =>
        {
            opt.SyncTime = request.SyncTime;
            opt.EnableSync = request.EnableSync;
        });
        // The old sync job is stopped before being scheduled again under the same "SyncJob"
        // identity; when sync is turned off, no sync job remains scheduled.
        await QuartzHelper.StopJalderenSyncScheduler<SyncJob>("SyncJob", "group1");

        if (request.EnableSync)
            await SchedulerSyncJob();
    }
    
    public SyncSchedulerResponse GetSyncScheduler()
    {
        return new SyncSchedulerResponse
        {
            EnableSync = _mainConfig.Value.EnableSync,
            SyncTime = _mainConfig.Value.SyncTime
        };
    }

    public async Task SchedulerKeepAliveJob()
    {
        // The options are registered as factories returning this worker's own instances, so the
        // job sees the same settings objects as this worker.
        var collection = new ServiceCollection();
        collection.AddScoped<KeepAliveJob>();
        collection.AddScoped(_ => _mainConfig);
        collection.AddScoped(_ => _kestrelConfig);
        collection.AddScoped(_ => _authConfig);

        DependencyBinder.Bind(collection);

        var serviceProvider = collection.BuildServiceProvider();
        var jobFactory = new KeepAliveJobFactory(serviceProvider);

        var job = Quartz.JobBuilder.Create<KeepAliveJob>()
            .WithIdentity("KeepAliveJob", "group1")
            .Build();
        var trigger = Quartz.TriggerBuilder.Create()
            .WithIdentity("KeepAliveJobJobTrigger", "group1")
            .WithSimpleSchedule(x => x.WithIntervalInSeconds(_mainConfig.Value.KeepAliveRunIntervalSec).RepeatForever())
            .StartNow() // starting a job
            .Build();
        await QuartzHelper.SchedulerJobAsync( jobFactory, job, trigger);
    }
    
    public async Task TriggerSyncJob(BravaTiaServerConnectionDetails connectionDetails)
    {
        var jobData = new Quartz.JobDataMap();
        jobData.Put("connectionDetails", connectionDetails);
        var job = GetSyncJob();
        // If "SyncJob" is not registered yet, for example because sync was disabled, it is
        // scheduled first so the one-off trigger has a job to fire. The connection details reach
        // the job through the JobDataMap under the key "connectionDetails".
        if (!await QuartzHelper.JobExists(job))
            await SchedulerSyncJob();
        await QuartzHelper.TriggerJobAsync(GetSyncJobFactory(), job, jobData);
    }
    
    private async Task SchedulerSyncJob()
    {
        try
        {
            if (!IsValidSyncConfig)
                Serilog.Log.ForContext<ScheduledJobsWorker>()
                    .Debug("ScheduledJobsWorker::RunJalderenSyncScheduler. Sync config is not valid. Don't start Jalderen Sync Scheduler job");

            // The trigger's schedule is derived from the SyncTime string as stored in config.
            var trigger = Quartz.TriggerBuilder.Create()
                .WithIdentity("SyncJobTrigger", "group1")
                .WithSchedule(QuartzHelper.GetSyncTimeBuilder(_mainConfig.Value.SyncTime))
                .Build();
            await QuartzHelper.SchedulerJobAsync(GetSyncJobFactory(), GetSyncJob(), trigger);
        }
        catch (Exception e)
        {
            // Any failure while building or scheduling is logged and swallowed, so SetSyncJob,
            // TriggerSyncJob and RunJobs never see it.
            Serilog.Log.ForContext<ScheduledJobsWorker>().Error(e, "Error RunJalderenSyncScheduler");
        }
    }
    
    private SyncJobFactory GetSyncJobFactory()
    {
        // A new container and factory are built on every call, so each schedule or trigger gets
        // its own provider.
        var collection = new ServiceCollection();
        collection.AddScoped<SyncJob>();
        collection.AddScoped(_ => _mainConfig);
        collection.AddScoped(_ => _kestrelConfig);
        collection.AddScoped(_ => _authConfig);
        DependencyBinder.Bind(collection);

        var serviceProvider = collection.BuildServiceProvider();
        return new SyncJobFactory(serviceProvider);
    }
    
    private static Quartz.IJobDetail GetSyncJob()
    {
        // A new detail is built on each call; only its key "SyncJob"/"group1" links the instances
        // for the existence check, scheduling and triggering.
        return Quartz.JobBuilder.Create<SyncJob>()
            .WithIdentity("SyncJob", "group1")
            .Build();
    }
    
    private bool IsValidSyncConfig
    {
        get
        {
            // An empty API URL makes the config invalid, and this is logged at Debug level.
            if (string.IsNullOrEmpty(_mainConfig.Value.JalderenApiUrl))
            {
                Serilog.Log.ForContext<ScheduledJobsWorker>().Debug("BravaTia service address is not valid");
                return false;
            }

            if (!string.IsNullOrEmpty(_mainConfig.Value.SyncTime) || QuartzHelper.IsValidTime(_mainConfig.Value.SyncTime))
                return true;
            Serilog.Log.ForContext<ScheduledJobsWorker>().Debug("SyncTime is not valid");
            return false;
        }
    }
}
