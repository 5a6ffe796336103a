/*
 * Loads and saves the service's JSON configuration, which is split between a main file and a
 * separate Kestrel file. Config is read lazily on first access and cached until ReloadConfig or a
 * write replaces it. Reads decrypt the stored passwords and attach the Kestrel section. Writes do
 * the reverse, encrypting the passwords and moving Kestrel into its own file. A missing or
 * unreadable Kestrel file is replaced by a default one, while a missing main file is an error.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Interface;
using NLog;

namespace BravaTia.Ldap.Service.Infrastructure
{
    public class LdapServiceConfigFactory : ILdapServiceConfigFactory 
    {
        private readonly LdapServiceConfigPath _configPath;
        private LdapServiceConfig _config;
        private readonly string _mainConfigFilePath;
        private readonly string _kestrelConfigFilePath;

        private static readonly Logger Logger;
        /// <summary>
        /// The static constructor configures NLog from the app config at the default path before
        /// the type is first used. If it throws, the type cannot be used for the rest of the
        /// process.
        /// </summary>
        static LdapServiceConfigFactory()
        {
            var ldapServiceAppConfig = new LdapServiceAppConfig(new LdapServiceConfigPath());
            Logger = LogHelper.ConfigureNLog(ldapServiceAppConfig.SaasMode).GetCurrentClassLogger();
        }

        public LdapServiceConfigFactory(LdapServiceConfigPath configPath = null)
        {
            _configPath = configPath;
            // Without a path object, both files are looked up by bare name, relative to the
            // process working directory.
            _mainConfigFilePath = configPath?.ServiceConfig ?? "BravaTia.Ldap.Service.config";
            _kestrelConfigFilePath = configPath?.KestrelConfig ?? "kestrel.config";
        }

        public LdapServiceConfig Config { 
            // The first get reads both files and later gets return the cached object. The setter
            // replaces the cache without writing anything to disk.
            get { return _config ?? (_config = GetConfig()); }
            set { _config = value; }
        }

        public void ReloadConfig()
        {
            _config = GetConfig();
        }

        public async Task WriteConfigFileAsync()
        {
            // This writes the cached object itself. Afterwards that object holds encrypted
            // passwords and a null Kestrel, and Config points to a freshly read copy.
            await WriteConfigFileAsync(Config);
        }

        public async Task WriteConfigFileAsync(LdapServiceConfig config, bool resetDbSessions = false)
        {
            Logger.Debug($"LdapServiceConfigFactory: WriteConfigFileAsync. config={config}");
            var kestrel = config.Kestrel;
            var dbPassword = config.DbPassword;
            var jalderenPassword = config.JalderenPassword;
            try
            {
                //Write kestrel config
                WriteKestrelConfig(config.Kestrel);

                // Kestrel is cleared and the passwords are encrypted on the caller's object, so
                // the main file contains neither the Kestrel section nor plain passwords. The
                // catch block restores the original values if any step fails.
                config.Kestrel = null;
                config.DbPassword = config.DbPassword == null ? null : Encryptor.Encrypt(config.DbPassword);
                config.JalderenPassword = config.JalderenPassword == null ? null : Encryptor.Encrypt(config.JalderenPassword);

                string json = JsonConvert.SerializeObject(config, Formatting.Indented);
                await File.WriteAllTextAsync(_mainConfigFilePath, json).ConfigureAwait(false);

                // When requested, existing database sessions are cleared after the new file is
                // written.
                if (resetDbSessions)
                {
                    SessionFactoryBuilder.CleanAllSessions();
                }

                // Reading back replaces the cache with decrypted passwords and the Kestrel
                // section, instead of keeping the caller's altered object.
                ReloadConfig();
            }
            catch (Exception e)
            {
                // The Kestrel file may already be written when a later step fails. Only the
                // in-memory fields are restored.
                Logger.Error(e, $"Error WriteConfigFile. config={config}");
                config.Kestrel = kestrel;
                config.DbPassword = dbPassword;
                config.JalderenPassword = jalderenPassword;
                throw;
            }
        }

        public string GetConnectionStringByCustomerName(string customerName)
        {
            // This uses the current Config, loading it first if needed.
            return Utils.GetConnectionString(customerName, Config, "ldap_db_");
        }

        private void WriteKestrelConfig(KesterelConfig config)
        {
            string json = JsonConvert.SerializeObject(config, Formatting.Indented);

            // Add port comment
            int c = json.IndexOf(',') + 1;
            // The note goes right after the first comma, which is the end of the first serialized
            // property. If there is no comma, IndexOf gives -1, so the note lands at index 0.
            json = json.Insert(c, " /*If port is changed, restart the service 'BravaTia Directory Synchronization Service', reopen the DSS interface, go to Service Configuration, and click Apply.*/");

            File.WriteAllText(_kestrelConfigFilePath, json);
        }

        /// <summary>
        /// Read main config from file
        /// </summary>
        /// <returns></returns>
        private LdapServiceConfig GetConfig()
        {
            if (!File.Exists(_mainConfigFilePath))
            {
                // Unlike the Kestrel file, a missing main file is not recreated. The exception
                // reaches whoever first reads Config.
                throw new Exception("Main config file " + _mainConfigFilePath + " is not exists");
            }

            LdapServiceConfig config;
            try
            {
                config = Utils.GetObjectFromFile<LdapServiceConfig>(_mainConfigFilePath, false);
                // Passwords are stored encrypted, and Config holds them decrypted. A null password
                // stays null.
                config.DbPassword = config.DbPassword == null ? null : Encryptor.Decrypt(config.DbPassword);
                config.JalderenPassword = config.JalderenPassword == null ? null : Encryptor.Decrypt(config.JalderenPassword);

                config.Kestrel = GetKestrelConfig();
            }
            catch (Exception e)
            {
                Logger.Error(e, "GetConfig error");
                throw;
            }

            return config;
        }

        /// <summary>
        /// Read kestrel settings
        /// </summary>
        private KesterelConfig GetKestrelConfig()
        {
            if (!File.Exists(_kestrelConfigFilePath))
            {
                // Probably it is first start and config file not exits. Let's create default web config 
                Logger.Debug(_kestrelConfigFilePath + " file not exists. Building the default web.config");

                BuildDefaultKestrelConfig();
            }

            try
            {
                return Utils.GetObjectFromFile<KesterelConfig>(_kestrelConfigFilePath, false);
            }
            catch (Exception e)
            {
                Logger.Error(e, _kestrelConfigFilePath + " file corrupted or bad format. Building the default web.config");

                // Config file corrupted or bad format. Let's create default config 
                BuildDefaultKestrelConfig();
                // After a parse failure the file is overwritten with defaults and read again. If
                // the read fails a second time, that exception propagates.
                return Utils.GetObjectFromFile<KesterelConfig>(_kestrelConfigFilePath, false);
            }
        }

        private void BuildDefaultKestrelConfig()
        {
            // The default is plain HTTP on port 8080. The certificate password is stored
            // encrypted, matching what the Kestrel setup decrypts.
            var config = new KesterelConfig
            {
                CertFileName = "localhost.pfx",
                CertPassword = Encryptor.Encrypt("1234"),
                Port = 8080,
                UseSsl = false
            };

            WriteKestrelConfig(config);
        }
    }
}
