/*
 * Declares access to the current LdapServiceConfig, with a reload, two overloads that write the
 * config file, and a connection-string lookup by customer name.
 */
using System.Threading.Tasks;
using BravaTia.Ldap.Models.Config;

namespace BravaTia.Ldap.Models.Interface;

public interface ILdapServiceConfigFactory
{
    LdapServiceConfig Config { get; }
    void ReloadConfig();
    Task WriteConfigFileAsync();
    Task WriteConfigFileAsync(LdapServiceConfig config, bool resetDbSessions = false);
    string GetConnectionStringByCustomerName(string customerName);
}
