namespace BravaTia.ExtPlatformService.Models.Configuration
{
    /// <summary>
    /// The "ProxySettings" section; UserName and Password are stored encrypted with EncryptKeys.
    /// </summary>
    public class ProxySettings
    {
        public bool UseProxy { get; set; }
        public string ProxyUrl { get; set; }
        public bool BypassProxyOnLocal { get; set; }
        public bool UseCredentials { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
