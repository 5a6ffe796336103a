/*
 * A Quartz job that runs one sync pass through the sync worker. It takes connection details from
 * the job data map when any were supplied. Quartz will not run two instances of the same job
 * definition at once.
 */
using System.Threading.Tasks;
using BravaTia.ExtPlatformService.Models.Interface;
using BravaTia.ExtPlatformService.Models.BravaTia;
using Quartz;

namespace BravaTia.ExtPlatformService.Jobs
{
    [DisallowConcurrentExecution]
    public class SyncJob : IJob
    {
        private readonly ISyncWorker _syncWorker;


        public SyncJob(ISyncWorker syncWorker)
        {
            _syncWorker = syncWorker;
        }


        public async Task Execute(IJobExecutionContext context)
        {
            var dataMap = context.MergedJobDataMap;
            // An empty map gives null details. Otherwise the "connectionDetails" entry must exist
            // and hold BravaTiaServerConnectionDetails, or the lookup or cast throws.
            BravaTiaServerConnectionDetails connectionDetails = dataMap.Count == 0 ? null : (BravaTiaServerConnectionDetails)dataMap["connectionDetails"];
            await _syncWorker.ProcessSyncJob(connectionDetails);
        }
    }
}
