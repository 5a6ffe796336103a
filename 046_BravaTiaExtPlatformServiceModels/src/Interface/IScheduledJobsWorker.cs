/*
 * Contract for scheduled sync jobs: starting them, setting and reading the schedule, a keep-alive
 * job, and triggering one sync for given server connection details.
 */
using System.Threading.Tasks;
using BravaTia.ExtPlatformService.Models.BravaTia;
using BravaTia.ExtPlatformService.Models.Request;
using BravaTia.ExtPlatformService.Models.Response;

namespace BravaTia.ExtPlatformService.Models.Interface
{
    public interface IScheduledJobsWorker
    {
        void RunJobs();
        Task SetSyncJob(SchedulerRequest request);
        SyncSchedulerResponse GetSyncScheduler();
        Task SchedulerKeepAliveJob();
        Task TriggerSyncJob(BravaTiaServerConnectionDetails connectionDetails);
    }
}
