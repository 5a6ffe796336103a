using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    /// <summary>
    /// Reads and writes named configuration settings stored in the database.
    /// </summary>
    public interface IConfigWorker
    {
        /// <summary>
        /// Retrieves the corresponding value from DB by a given config setting name.
        /// </summary>
        /// <param name="configName"></param>
        /// <returns></returns>
        Task<ConfigSettings> GetConfigSettingByNameAsync(string configName);
        /// <summary>
        /// Updates/Saves a config setting to the DB.
        /// </summary>
        /// <param name="configSettings"></param>
        /// <returns></returns>
        Task SaveConfigSettingAsync(ConfigSettings configSettings);
        /// <summary>
        /// Determines whether the config table is existing or not.
        /// </summary>
        /// <param name="dbType"></param>
        /// <returns></returns>
        bool TableConfigExists(DataBaseType dbType);
    }
}
