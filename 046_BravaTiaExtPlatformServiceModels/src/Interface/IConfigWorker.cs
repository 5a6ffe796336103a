/*
 * Contract for reading and saving connection and proxy settings; the test and save calls take the
 * same SaveConfigRequest, so one request can be tested before it is saved.
 */
using System.Threading.Tasks;
using BravaTia.ExtPlatformService.Models.Request;
using BravaTia.ExtPlatformService.Models.Response;

namespace BravaTia.ExtPlatformService.Models.Interface
{
    public interface IConfigWorker
    {
        ConfigResponse GetConfig();
        ProxySettingsResponse GetProxySettings();
        Task<BaseApiResponse> TestConnectionAsync(SaveConfigRequest request);
        Task<BaseApiResponse> SaveConnectionAsync(SaveConfigRequest saveRequest);
        BaseApiResponse SaveProxySettings(SaveProxySettingsRequest request);
    }
}
