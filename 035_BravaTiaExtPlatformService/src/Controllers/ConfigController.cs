/*
 * Passes configuration requests straight through to the config worker: reading the configuration
 * and proxy settings, testing and saving a connection, and saving proxy settings. Each action
 * carries its own route because the class has none. It derives from ControllerBase rather than the
 * shared base controller, so worker responses are returned as they are and serialized with a 200
 * status. Error responses are not mapped to other status codes here.
 */
using Microsoft.AspNetCore.Mvc;
using BravaTia.ExtPlatformService.Models.Interface;
using BravaTia.ExtPlatformService.Models.Request;
using BravaTia.ExtPlatformService.Models.Response;
using System.Threading.Tasks;

namespace BravaTia.ExtPlatformService.Controllers
{
    [ApiController]
    public class ConfigController : ControllerBase
    {
        private readonly IConfigWorker _worker;


        public ConfigController(IConfigWorker worker)
        {
            _worker = worker;
        }

       
        [HttpGet]
        [Route("api/config")]
        public ConfigResponse GetConfig()
        {
            return _worker.GetConfig();
        }

       
        [HttpGet]
        [Route("api/config/get_proxy_settings")]
        public BaseApiResponse GetProxySettings()
        {
            return _worker.GetProxySettings();
        }

       
        [HttpPost]
        [Route("api/config/test")]
        public async Task<BaseApiResponse> TestConfigAsync(SaveConfigRequest request)
        {
            // The test and save actions take the same request type. The worker decides whether the
            // request is only tried or also saved.
            return await _worker.TestConnectionAsync(request);
        }

       
        [HttpPost]
        [Route("api/config/save")]
        public async Task<BaseApiResponse> SaveConfigAsync(SaveConfigRequest request)
        {
            return await _worker.SaveConnectionAsync(request);
        }

        [HttpPost]
        [Route("api/config/save_proxy_settings")]
        public BaseApiResponse SaveProxySettings(SaveProxySettingsRequest request)
        {
            return _worker.SaveProxySettings(request);
        }

       
        [HttpGet]
        [Route("api/config/version")]
        public string GetVersion()
        {
            // Reports the version of the assembly that contains Startup, which is this service's
            // own assembly, as its dotted version string.
            return typeof(Startup).Assembly.GetName().Version.ToString();
        }

    }
}
