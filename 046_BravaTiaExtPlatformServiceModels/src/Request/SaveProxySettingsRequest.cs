/*
 * Proxy settings sent for saving, with optional credentials switched on by UseCredentials.
 */
namespace BravaTia.ExtPlatformService.Models.Request
{
    public class SaveProxySettingsRequest
    {
        public bool UseProxy { get; set; }
        public string ProxyUrl { get; set; }
        public bool UseCredentials { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
