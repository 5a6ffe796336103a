/*
 * Contract for asynchronous connection tests: plain ones from a ConnectionTestRequest, and secured
 * ones from a ServiceNow configuration request.
 */
using System.Threading.Tasks;
using BravaTia.ExtPlatformService.Models.Request;
using BravaTia.ExtPlatformService.Models.Response;

namespace BravaTia.ExtPlatformService.Models.Interface
{
    public interface IConnectionTestWorker
    {
        Task<BaseApiResponse> ProcessConnectionTestAsync(ConnectionTestRequest request);
        Task<BaseApiResponse> ProcessSecuredConnectionTestAsync(GetServiceNowConfigurationRequest request);
    }
}
