/*
 * Accepts ETL status reports posted to this service and hands them to the worker. The action
 * returns no value, so a completed call gives an empty success response.
 */
using Microsoft.AspNetCore.Mvc;
using BravaTia.ExtPlatformService.Models.Interface;
using BravaTia.ExtPlatformService.Models.Response;
using System.Threading.Tasks;

namespace BravaTia.ExtPlatformService.Controllers
{
    [ApiController]
    public class EtlController : ControllerBase
    {
        private readonly IEtlRequestWorker _etlRequestWorker;

        public EtlController(IEtlRequestWorker etlRequestWorker)
        {
            _etlRequestWorker = etlRequestWorker;
        }

       
        [HttpPost]
        [Route("api/etl/status")]
        public async Task Status(EtlResponse etlResponse)
        {
            await _etlRequestWorker.ProcessEtlStatus(etlResponse);
        }

    }
}
