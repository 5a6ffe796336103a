/*
 * Quartz job that asks the scheduled-jobs worker to set up the cloud jobs; runs never overlap, and
 * any exception is logged rather than passed back to Quartz.
 */
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using Quartz;
using System;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Service.Jobs; 
[DisallowConcurrentExecution]
public class SassJobSchedulerConfigurationJob : IJob {
    private readonly ILogger<SassJobSchedulerConfigurationJob> _logger;
    private readonly IScheduledJobsWorker _scheduledJobsWorker;

    public SassJobSchedulerConfigurationJob(ILogger<SassJobSchedulerConfigurationJob> logger, IScheduledJobsWorker scheduledJobsWorker) {
        _logger = logger;
        _scheduledJobsWorker = scheduledJobsWorker;
    }
    public async Task Execute(IJobExecutionContext context) {
        try {
            await _scheduledJobsWorker.ScheduleCloudJobs();
            _logger.LogInformation("finished scheduling cloud jobs");
        }
        catch (Exception ex) {
            _logger.LogError(ex, "Failed to execute SassJobSchedulerConfigurationJob");
        }
    }
}
