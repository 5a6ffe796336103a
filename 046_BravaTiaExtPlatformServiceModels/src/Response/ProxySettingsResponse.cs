/*
 * Proxy settings reply, like SaveProxySettingsRequest but without a password.
 */
namespace BravaTia.ExtPlatformService.Models.Response
{
    public class ProxySettingsResponse : BaseApiResponse
    {
        public bool UseProxy { get; set; }
        public string ProxyUrl { get; set; }
        public bool UseCredentials { get; set; }
        public string UserName { get; set; }
    }
}
