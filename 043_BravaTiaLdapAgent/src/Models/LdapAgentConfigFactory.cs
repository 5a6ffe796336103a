using System;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Response;

namespace BravaTia.Ldap.Agent.Models
{
    /// <summary>
    /// Holds the agent config read from the file at Settings:ConfigPath, with its Kesterel section
    /// kept in kestrel.config in the agent's folder (as the LDAP Service keeps its Kestrel section);
    /// a failed read is kept in ErrorData instead of being thrown.
    /// </summary>
    public class LdapAgentConfigFactory : ILdapAgentConfigFactory
    {
        private readonly string _configFilePath;
        private readonly string _kestrelConfigFilePath;
        private LdapAgentConfig _config;

        public LdapAgentConfigFactory(string configFilePath = null, string kestrelConfigFilePath = null)
        {
            _configFilePath = configFilePath ?? new AgentConfigApp(Utils.GetConfigRoot()).ConfigPath;
            // Beside the agent's appsettings.json, where the agent password update tool rewrites it.
            _kestrelConfigFilePath = kestrelConfigFilePath ?? Path.Combine(AppContext.BaseDirectory, "kestrel.config");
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
            File.WriteAllText(_kestrelConfigFilePath, SerializeWorker.SerializeJsonConf(config.Kesterel));
            config.Kesterel = null;
            SerializeWorker.SaveConfigJsonToFile(config, _configFilePath);
            ReloadConfig();
        }

        private LdapAgentConfig GetConfig()
        {
            try
            {
                var config = SerializeWorker.DeserializeConfigJsonFromFile(_configFilePath);
                if (!File.Exists(_kestrelConfigFilePath))
                {
                    // First start: the default endpoint, as the LDAP Service writes its own.
                    File.WriteAllText(_kestrelConfigFilePath, SerializeWorker.SerializeJsonConf(new KesterelConfig
                    {
                        CertFileName = "localhost.pfx", CertPassword = Encryptor.Encrypt("1234"), Port = 8090, UseSsl = false
                    }));
                }
                config.Kesterel = Utils.GetObjectFromFile<KesterelConfig>(_kestrelConfigFilePath, false);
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
