/*
 * Serves the server URL and HTTP client for a single configured server. The customer name and
 * refresh flag are ignored, the URL always comes from config, and each GetCustomerHttpClient call
 * returns a new HttpClient.
 */
using System.Net.Http;
using System.Threading.Tasks;
using BravaTia.ExtPlatformService.Common.Configuration;
using BravaTia.ExtPlatformService.Common.JalderenRestApi;
using BravaTia.ExtPlatformService.Models.Configuration;
using BravaTia.ExtPlatformService.Models.Request;
using BravaTia.ExtPlatformService.Models.Response;

namespace BravaTia.ExtPlatformService.Workers;

public class ServerUrlWorker : IServerUrlWorker
{
    private readonly IWritableOptions<ExtPlatformServiceConfig> _config;
        
    public ServerUrlWorker(IWritableOptions<ExtPlatformServiceConfig> config)
    {
        _config = config;
    }
    
    public async Task<string> GetServerUrl(string customerName = "", bool forceRefresh = false)
    {
        return _config.Value.GetJalderenUrl();
    }

    public HttpClient GetCustomerHttpClient(string customerName = "")
    {
        return new HttpClient();
    }
        
    public Task<ExtPlatformErrorResponse> SaveCustomersMap<T>(T request)
    {
        // Saving a customer map is not supported by this worker, so every call throws
        // NotSupportedException.
        throw new System.NotSupportedException();
    }
}
