/*
 * Acts as a relay to ServiceNow. One endpoint stores a ServiceNow configuration through the
 * worker. The insert and transform endpoints take the target URL, and for inserts a table name,
 * from the query string. They forward the call through the worker and copy the upstream HTTP
 * status and body text back to the caller. When the worker throws, the caller gets status 400 with
 * the exception message as the body. Only insert failures are logged.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using BravaTia.ExtPlatformService.Models.Interface;
using BravaTia.ExtPlatformService.Models.Request;
using BravaTia.ExtPlatformService.Models.Response;

namespace BravaTia.ExtPlatformService.Controllers
{
    [ApiController]
    public class ServiceNowConnectorController : ControllerBase
    {
        private readonly IServiceNowConnectorWorker _worker;
        private readonly ILogger<ServiceNowConnectorController> _logger;

        public ServiceNowConnectorController(IServiceNowConnectorWorker worker, ILogger<ServiceNowConnectorController> logger)
        {
            _worker = worker;
            _logger = logger;
        }


        [HttpPost]
        [Route("api/servicenowconnector/setconfiguration")]
        public async Task<BaseApiResponse> SetConfiguration(GetServiceNowConfigurationRequest request)
        {
            return await this._worker.ProcessGetServiceNowConfiguration(request);
        }

      
        [HttpPost]
        [Route("api/servicenowconnector/insert")]
        public async Task<string> SendInsertRequest()
        {
            // Both values come from the query string, not the body. The cast gives null when a key
            // is absent.
            var tableName = (string)Request.Query["table_name"];
            var serviceNowUrl = (string)Request.Query["url"];
            string request;
            // The whole request body is read as UTF-8 text and passed to the worker unchanged as
            // the insert payload.
            using (StreamReader reader = new StreamReader(Request.Body, Encoding.UTF8))
            {
                request = await reader.ReadToEndAsync();
            }
            string message;
            try
            {
                var result = await _worker.SendServiceNowInsertRequest(serviceNowUrl, tableName, request);
                // The upstream status code is copied onto this response, so a ServiceNow 201 or
                // 500 reaches the caller as is.
                Response.StatusCode = (int)result.StatusCode;
                message = await result.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, "Insert request to table: " + tableName + " failed");
                message = ex.Message;
                // Any failure, including a network error, is reported as 400, whatever the
                // underlying cause.
                Response.StatusCode = 400;
            }
            return message;
        }


        [HttpPost]
        [Route("api/servicenowconnector/transform")]
        public async Task<string> SendTransformRequest()
        {
            var serviceNowUrl = (string)Request.Query["url"];
            string request;
            using (StreamReader reader = new StreamReader(Request.Body, Encoding.UTF8))
            {
                request = await reader.ReadToEndAsync();
            }
            string message;
            try
            {
                // Only the URL is passed to the worker for a transform.
                var result = await this._worker.SendServiceNowTransformRequest(serviceNowUrl);
                Response.StatusCode = (int)result.StatusCode;
                message = await result.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                message = ex.Message;
                Response.StatusCode = 400;
            }           
            return message;
        }
    }
}
