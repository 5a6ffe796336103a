/*
 * Contract for ServiceNow calls: fetching configuration, inserting a request string into a named
 * table, and a transform request; the last two return the raw HttpResponseMessage for the caller
 * to check.
 */
using System.Net.Http;
using System.Threading.Tasks;
using BravaTia.ExtPlatformService.Models.Request;
using BravaTia.ExtPlatformService.Models.Response;

namespace BravaTia.ExtPlatformService.Models.Interface
{
    public interface IServiceNowConnectorWorker
    {
        Task<BaseApiResponse> ProcessGetServiceNowConfiguration(GetServiceNowConfigurationRequest request);
        Task<HttpResponseMessage> SendServiceNowInsertRequest(string serviceNowUrl, string tableName, string request);
        Task<HttpResponseMessage> SendServiceNowTransformRequest(string serviceNowUrl);
    }
}
