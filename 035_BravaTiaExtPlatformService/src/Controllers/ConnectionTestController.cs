/*
 * Forwards connection-test requests to the worker and returns its response unchanged. One action
 * tests connection data sent in the body. The other, on the "secured" route, takes a ServiceNow
 * configuration request and uses the worker's secured test path.
 */
using Microsoft.AspNetCore.Mvc;
using BravaTia.ExtPlatformService.Models.Interface;
using BravaTia.ExtPlatformService.Models.Request;
using BravaTia.ExtPlatformService.Models.Response;
using System.Threading.Tasks;

namespace BravaTia.ExtPlatformService.Controllers
{
    [ApiController]
    public class ConnectionTestController : ControllerBase
    {
        private readonly IConnectionTestWorker _worker;

        public ConnectionTestController(IConnectionTestWorker worker)
        {
            _worker = worker;
        }

      
        [HttpPost]
        [Route("api/connectiontest")]
        public async Task<BaseApiResponse> ConnectionTest(ConnectionTestRequest request)
        {
            return await _worker.ProcessConnectionTestAsync(request);
        }

       
        /// <summary>
        /// Both actions are named ConnectionTest. Their separate routes, not the overloads, decide
        /// which one a request reaches.
        /// </summary>
        [HttpPost]
        [Route("api/connectiontest/secured")]
        public async Task<BaseApiResponse> ConnectionTest(GetServiceNowConfigurationRequest request)
        {
            return await _worker.ProcessSecuredConnectionTestAsync(request);
        }
    }
}
