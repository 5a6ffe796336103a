/*
 * Holds default file names for the service config, Kestrel config and app settings, each of which
 * can be overridden.
 */
namespace BravaTia.Ldap.Service.Infrastructure
{
    public class LdapServiceConfigPath
    {
        public string ServiceConfig { get; set; } = "BravaTia.Ldap.Service.config";
        public string KestrelConfig { get; set; } = "kestrel.config";
        public string AppSettings { get; set; } = "appsettings.json";
    }
}
