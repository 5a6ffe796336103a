/*
 * Lets clients set and read the sync schedule through one route, POST to set and GET to read. Both
 * calls go to the scheduled-jobs worker.
 */
using Microsoft.AspNetCore.Mvc;
using BravaTia.ExtPlatformService.Models.Interface;
using BravaTia.ExtPlatformService.Models.Request;
using BravaTia.ExtPlatformService.Models.Response;
using System.Threading.Tasks;

namespace BravaTia.ExtPlatformService.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class SchedulerController : ControllerBase
    {
        private readonly IScheduledJobsWorker _worker;

        public SchedulerController(IScheduledJobsWorker worker)
        {
            _worker = worker;
        }

     
        [HttpPost]
        public async Task<BaseApiResponse> SetSyncScheduler(SchedulerRequest request)
        {
            await _worker.SetSyncJob(request);

            // After the worker finishes, a new empty BaseApiResponse is always returned. Failures
            // surface only as exceptions thrown by the worker.
            return new BaseApiResponse();
        }

      
        [HttpGet]
        public SyncSchedulerResponse GetSyncScheduler()
        {
            return _worker.GetSyncScheduler();
        }

    }
}
