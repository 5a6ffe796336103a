/*
 * Proxy configuration: whether to use a proxy, its URL, whether local addresses bypass it, and
 * whether to send default or explicit user name and password credentials.
 */
namespace BravaTia.Ldap.Models.Class
{
    public class ProxySettings
    {
        public bool UseProxy { get; set; }
        public string ProxyUrl { get; set; }
        public bool BypassProxyOnLocal { get; set; }
        public bool UseDefaultCredentials { get; set; }
        public bool UseCredentials { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
