/*
 * Reads and writes named configuration settings through the shared data-access base, and checks
 * whether the t_config table exists for a given database type. The attribute lookup maps each LDAP
 * server type to a fixed setting name and reads that setting through the same by-name query,
 * returning its value as text.
 */
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface.Dal;
using System;
using System.Linq.Expressions;

namespace BravaTia.Ldap.Dal.DataAccess
{
    using Common;
    using System.Threading.Tasks;

    public class DalConfig : DalBase, IDalConfig
    {
        public DalConfig(ILogger<DalConfig> logger, SessionFactoryBuilder applicationSession) : base(logger, applicationSession) { }

        public async Task<ConfigSettings> GetConfigSettingByNameAsync(string configName)
        {
            Expression<Func<ConfigSettings, bool>> query = c => c.ConfigName == configName;
            return await GetObjectAsync(query);
        }

        public async Task SaveConfigSettingAsync(ConfigSettings configSetting) => await UpsertObjectAsync(configSetting);

        public bool TableConfigExists(DataBaseType dbType) => TableExists("t_config", dbType);

        /// <summary>
        /// A null type, or any type without its own case, falls to the default branch, which reads
        /// the Active Directory attribute setting; for example, null yields the same string as
        /// ActiveDirectory.
        /// </summary>
        public async Task<string> GetAttributesByDomain(LdapServerType? ldapServerType)
        {
            ConfigSettings configSettings;

            switch (ldapServerType)
            {
                case LdapServerType.ActiveDirectory:
                    configSettings = await GetConfigSettingByNameAsync(Utils.AttributesAdConfigName);
                    break;
                case LdapServerType.ApacheDs:
                    configSettings = await GetConfigSettingByNameAsync(Utils.AttributesApacheDsConfigName);
                    break;
                case LdapServerType.E_directory:
                    configSettings = await GetConfigSettingByNameAsync(Utils.AttributesEdConfigName);
                    break;
                case LdapServerType.Azure:
                    configSettings = await GetConfigSettingByNameAsync(Utils.AttributesAzureAdConfigName);
                    break;
                case LdapServerType.GoogleDirectory:
                    configSettings = await GetConfigSettingByNameAsync(Utils.AttributesGdsConfigName);
                    break;
                case LdapServerType.Okta:
                    configSettings = await GetConfigSettingByNameAsync(Utils.AttributesOktaConfigName);
                    break;
                case LdapServerType.Nis:
                    configSettings = await GetConfigSettingByNameAsync(Utils.AttributesNisConfigName);
                    break;
                default:
                    configSettings = await GetConfigSettingByNameAsync(Utils.AttributesAdConfigName);
                    break;
            }

            // A missing setting row or a null value both yield an empty string, so this method
            // never returns null.
            return configSettings?.ConfigVal ?? "";
        }
    }
}
