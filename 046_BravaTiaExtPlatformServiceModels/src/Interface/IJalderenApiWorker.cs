/*
 * Contract for two asynchronous calls: a sync run from a JalderenSyncRequest, and a keep-alive
 * that reuses ConnectionTestRequest.
 */
using System.Threading.Tasks;
using BravaTia.ExtPlatformService.Models.Request;
using BravaTia.ExtPlatformService.Models.Response;

namespace BravaTia.ExtPlatformService.Models.Interface
{
    public interface IJalderenApiWorker
    {
        Task<JalderenSyncResponse> RunJalderenSync(JalderenSyncRequest request);
        Task<BaseApiResponse> RunKeepAlive(ConnectionTestRequest request);
    }
}
