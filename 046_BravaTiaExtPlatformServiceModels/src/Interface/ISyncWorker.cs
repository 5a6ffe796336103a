/*
 * Contract for the sync process: whether ETL runs, sync-now requests, sync jobs (connection
 * details default to null), ServiceNow integration with or without ETL, and a Kettle properties
 * update.
 */
using System.Threading.Tasks;
using BravaTia.ExtPlatformService.Models.BravaTia;
using BravaTia.ExtPlatformService.Models.Response;

namespace BravaTia.ExtPlatformService.Models.Interface
{
    public interface ISyncWorker
    {
        EtlStatusResponse GetIsEtlRunning();
        BaseApiResponse HandleSyncNowApiRequest(BravaTiaServerConnectionDetails connectionDetails);
        Task ProcessSyncJob(BravaTiaServerConnectionDetails connectionDetails = null);
        Task ProcessServiceNowIntegrationAsync(bool runEtl);
        Task UpdateKettlePropertiesFile();
    }
}
