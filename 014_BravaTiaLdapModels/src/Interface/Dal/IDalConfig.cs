/*
 * Declares configuration storage: reading and saving a setting by name, a synchronous check that
 * the table exists for a database type, and an attributes string per optional server type.
 */
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.Dal;

public interface IDalConfig
{
    Task<ConfigSettings> GetConfigSettingByNameAsync(string configName);
    Task SaveConfigSettingAsync(ConfigSettings configSetting);
    bool TableConfigExists(DataBaseType dbType);
    Task<string> GetAttributesByDomain(LdapServerType? ldapServerType);
}
