/*
 * Exposes reads and saves of configuration settings, plus a check for whether the config table
 * exists, by forwarding each call to the injected data-access object. Each call logs any failure
 * with its exception and rethrows it, so callers still see the original error.
 */
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Response;
using System;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Service.Workers
{
    public class ConfigWorker : BaseWorker, IConfigWorker
    {
        /// <summary>
        /// This is the only field the class declares, and all three methods forward to it.
        /// </summary>
        private readonly IDalConfig _dalConfig;

        public ConfigWorker(ILogger<ConfigWorker> logger,
            ILdapServiceAppConfig appConfig,
            IDalConfig dalConfig) : base(logger, appConfig)
        {
            _dalConfig = dalConfig;
        }

        public async Task<ConfigSettings> GetConfigSettingByNameAsync(string configName)
        {
            try
            {
                // Returns whatever the data layer yields for the name. The name goes into the
                // error log so a failed lookup can be traced.
                return await _dalConfig.GetConfigSettingByNameAsync(configName);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, $"Error GetConfigSettingByNameAsync for config {configName}");
                // The bare throw keeps the original stack trace, so callers receive the data-layer
                // exception itself.
                throw;
            }
        }

        public async Task SaveConfigSettingAsync(ConfigSettings configSettings)
        {
            try
            {
                await _dalConfig.SaveConfigSettingAsync(configSettings);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, $"Error SaveConfigSettingAsync");
                throw;
            }
        }

        /// <summary>
        /// Unlike the other two methods this one is synchronous. It logs at debug level which way
        /// the check went before returning the result.
        /// </summary>
        public bool TableConfigExists(DataBaseType dbType)
        {
            try
            {
                var result = _dalConfig.TableConfigExists(dbType);
                Logger.LogDebug(result ? "Defined table config exists" : "Table config doesn't exist");
                return result;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, $"Error TableConfigExists");
                throw;
            }
        }
    }
}
