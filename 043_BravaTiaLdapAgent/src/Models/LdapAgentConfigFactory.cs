using System;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Response;

namespace BravaTia.Ldap.Agent.Models
{
    /// <summary>
    /// Holds the agent config read from the file at Settings:ConfigPath; a failed read is kept in
    /// ErrorData instead of being thrown.
    /// </summary>
    public class LdapAgentConfigFactory : ILdapAgentConfigFactory
    {
        private readonly string _configFilePath;
        private LdapAgentConfig _config;

        public LdapAgentConfigFactory(string configFilePath = null)
        {
            _configFilePath = configFilePath ?? new AgentConfigApp(Utils.GetConfigRoot()).ConfigPath;
        }

        public BaseResponse ErrorData { get; } = new BaseResponse();

        public LdapAgentConfig Config => _config ?? (_config = GetConfig());

        public string ConnectionString => string.Empty;

        public void ReloadConfig()
        {
            _config = GetConfig();
        }

        public void WriteConfigFile()
        {
            WriteConfigFile(Config);
        }

        public void WriteConfigFile(LdapAgentConfig config)
        {
            SerializeWorker.SaveConfigJsonToFile(config, _configFilePath);
            ReloadConfig();
        }

        private LdapAgentConfig GetConfig()
        {
            try
            {
                var config = SerializeWorker.DeserializeConfigJsonFromFile(_configFilePath);
                // The config monitor saves the file without Kesterel; the default endpoint is used then.
                config.Kesterel ??= new KesterelConfig { Port = 8090 };
                ErrorData.HasError = false;
                ErrorData.ErrorMessage = null;
                return config;
            }
            catch (Exception e)
            {
                ErrorData.HasError = true;
                ErrorData.ErrorMessage = $"Error reading agent config file {_configFilePath}: {e.Message}";
                return null;
            }
        }
    }
}
