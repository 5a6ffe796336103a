/*
 * Starts an immediate sync for the given BravaTia server connection details and reports whether an
 * ETL run is in progress. Both actions delegate to the sync worker and return its response
 * unchanged.
 */
using Microsoft.AspNetCore.Mvc;
using BravaTia.ExtPlatformService.Models.Interface;
using BravaTia.ExtPlatformService.Models.BravaTia;
using BravaTia.ExtPlatformService.Models.Response;


namespace BravaTia.ExtPlatformService.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class SyncController : ControllerBase
    {
        private readonly ISyncWorker _syncWorker;

        public SyncController(ISyncWorker syncWorker)
        {
            _syncWorker = syncWorker;
        }

      
        [HttpPost]
        public BaseApiResponse SyncNow(BravaTiaServerConnectionDetails connectionDetails)
        {
            return _syncWorker.HandleSyncNowApiRequest(connectionDetails);
        }
        
        
        [HttpGet("etlstatus")]
        public EtlStatusResponse GetEtlStatus()
        {
            return _syncWorker.GetIsEtlRunning();
        }
    }
}
