/*
 * Builds one configuration from settings.json plus an optional authorization file, which may be
 * plain JSON or encrypted, and exposes typed settings over it. Every typed read goes through
 * GetValue, which converts the raw string once and caches it in _settings. SetValue writes the
 * in-memory configuration and evicts that cache entry, so the next read converts the new value.
 * The Update* methods rewrite settings.json on disk under _settingsFileSemaphore, and most of them
 * then push the same values through the property setters. _settingsFileSemaphore serializes file
 * rewrites and _dictSetValueSemaphore guards the cache dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BravaTia.ClientHelper;
using BravaTia.Shared.DI;
using BravaTia.Shared.Enums;
using BravaTia.Shared.Models.Config.Requests;
using BravaTia.Shared.Models.Redis;

namespace BravaTia.Shared.Config
{
    // Making specific methods only available when running in onpremises-mode, i.e. not in cloudmode
    public class OnPremOnlyAttribute : Attribute {}
    
    /// <summary>
    /// Reads are lazy: nothing is converted until a property is first read, and a cached key is
    /// served from the dictionary until SetValue removes it.
    /// </summary>
    public class Config : IConfig
    {
        /// <summary>
        /// Keys use the configuration library's colon syntax, so "logging:fileName" addresses
        /// fileName inside the logging object of the JSON.
        /// </summary>
        private const string LOGGING_FILENAME = "logging:fileName";
        private const string LOGGING_MINIMUM_LEVEL = "logging:minimumLevel";
        private const string SERVER_ADDRESS = "server:address";
        private const string SERVER_PORT = "server:port";
        private const string SERVER_USE_SSL = "server:useSsl";
        private const string SERVER_USE_LOCAL_PROXY = "server:useLocalProxy";
        private const string SERVER_AUTH = "server:authToken";
        private const string SERVER_REQUEST_TIMEOUT = "server:requestTimeoutSeconds";
        private const string AUTHENTICATION_ENABLED = "security:enabled";
        /// <summary>
        /// These three keys are top-level, and they match the names NormalizeDecryptedAuthJson
        /// produces for the decrypted authorization file.
        /// </summary>
        private const string AUTHENTICATION_LOCATION = "cloudLocation";
        private const string AUTHENTICATION_CLIENT_ID = "clientId";
        private const string AUTHENTICATION_CLIENT_SECRET = "clientSecret";
        private const string USE_PKCE_FLOW = "security:usePkceFlow";
        
        private const string USE_SSL = "ssl:useSsl";
        private const string CERTIFICATE_PASSWORD = "ssl:certificatePassword";

        private const string PORT = "general:port";
        private const string PROHIBIT_USERS_FROM_CHANGING_ARCGIS_LEVEL = "general:prohibitUsersFromChangingArcGisLevel";
        private const string DEFAULT_ARCGIS_LEVEL_LOCATION = "general:defaultArcGisLevelLocation";
        private const string SHOW_NAMED_LICENSE_USAGE_INFORMATION = "general:showNamedLicenseUsageInformation";

        private const string REDIS_SERVER = "redis:server";
        private const string REDIS_DEFAULT_DATABASE = "redis:defaultDatabase";
        private const string REDIS_AGENT_CONFIG_CHANNEL = "redis:agents:configChannel";
        private const string REDIS_NOTIFICATIONS_CONFIG_CHANNEL = "redis:socketNotifications:configChannel";
        private const string REDIS_LOG_WINDOW_CONFIG_CHANNEL = "redis:logWindow:configChannel";
        private const string REDIS_PERSONAL_DASHBOARD_AGENT_ACTIONS_CONFIG_CHANNEL = "redis:personalDashboardAgentActions:configChannel";
        private const string REDIS_PROCESSES_CONFIG_CHANNEL = "redis:processes:configChannel";

        public const string ON_PREMISE_ID = "on-premise";
        
        private IConfigurationRoot Configuration { get; }
        /// <summary>
        /// Defaults to the on-premise marker until something assigns a real customer.
        /// </summary>
        public virtual string CustomerId { get; set; } = ON_PREMISE_ID;

        /// <summary>
        /// Cache of converted values keyed by configuration path; entries are boxed, so GetValue
        /// must be called with the same T each time for a key.
        /// </summary>
        private readonly Dictionary<string, object> _settings = new();

        private readonly SemaphoreSlim _settingsFileSemaphore = new(1);
        private readonly SemaphoreSlim _dictSetValueSemaphore = new(1);

        public Config()
        {
            Configuration = LoadConfiguration();
        }
        
        /// <summary>
        /// Sources added later override earlier ones, so any key present in the authorization file
        /// wins over the same key in settings.json.
        /// </summary>
        public static IConfigurationRoot LoadConfiguration()
        {
            const string SETTINGS_FILENAME = "settings.json";
            const string AUTHENTICATION_SETTINGS = "end-user-services-authorization.json";
            var authSettingsPath = Path.Combine(AppContext.BaseDirectory, AUTHENTICATION_SETTINGS);

            var configBuilder = new ConfigurationBuilder()
                .AddJsonFile(SETTINGS_FILENAME, optional: false, reloadOnChange: true);

            try
            {
                // A file that exists but is not valid JSON is treated as encrypted; a missing file
                // falls to the else branch.
                if (File.Exists(authSettingsPath))
                {
                    var fileContent = File.ReadAllText(authSettingsPath);

                    try
                    {
                        // The parsed token is discarded; the parse only tests whether the content
                        // is readable JSON.
                        JToken.Parse(fileContent); 
                        configBuilder.AddJsonFile(AUTHENTICATION_SETTINGS, optional: true, reloadOnChange: true);
                    }
                    catch (JsonReaderException)
                    {
                        // Decrypt
                        var decryptedString = BravaTia.ClientHelper.ClientHelper.DecryptString(fileContent, "AUTH_SETTINGS_DECRYPTION_KEY")?.Trim('\0'); // Ensure no null-char

                        // If decryption yields null or an empty string, no authorization source is
                        // added at all.
                        if (!string.IsNullOrEmpty(decryptedString))
                        {
                            // Normalize keys: Convert from Pascal Case to Camel Case or handle duplicates
                            decryptedString = NormalizeDecryptedAuthJson(decryptedString);
                            
                            // Treat as Stream since we have a string
                            var stream = new MemoryStream(Encoding.UTF8.GetBytes(decryptedString));
                            // A stream source is read once at Build, so unlike the file sources it
                            // does not follow later changes to the file.
                            configBuilder.AddJsonStream(stream);
                        }
                    }
                }
                else
                {
                    configBuilder.AddJsonFile(AUTHENTICATION_SETTINGS, optional: true, reloadOnChange: true);
                }
            }
            catch
            {
                // Any other failure while probing, such as an exception from reading or
                // decrypting, falls back to loading the file as ordinary optional JSON.
                configBuilder.AddJsonFile(AUTHENTICATION_SETTINGS, optional: true, reloadOnChange: true);
            }

            return configBuilder.Build();
        }

        public string LogFileName => GetValue<string>(LOGGING_FILENAME);

        /// <summary>
        /// Log minimum level.
        /// Recommended values - 'Information' for regular usage and 'Debug' for testing and debugging.
        /// </summary>
        public string LogMinimumLevel => GetValue<string>(LOGGING_MINIMUM_LEVEL);
         
        private string ServerIP => GetValue<string>(SERVER_ADDRESS);

        public string AuthToken => GetValue<string>(SERVER_AUTH);

        private int ServerPort => GetValue<int>(SERVER_PORT);

        public int ServerRequestTimeout => GetValue<int>(SERVER_REQUEST_TIMEOUT);

        public string ServerBaseAddress
        {
            get
            {
                var protocol = ServerUseSSL ? "https" : "http";
                return $"{protocol}://{ServerIP}:{ServerPort}/api/v1/";
            }
        }

        /// <summary>
        /// Reads the configuration directly, bypassing the cache; Convert.ToBoolean on a null
        /// string returns false, so a missing key means http.
        /// </summary>
        private bool ServerUseSSL => Convert.ToBoolean(Configuration[SERVER_USE_SSL]);

        public bool ServerUseLocalProxySettings => Convert.ToBoolean(Configuration[SERVER_USE_LOCAL_PROXY]);

        /// <summary>
        /// Lowercasing makes the domain match case-insensitive; a null CloudLocation gives false.
        /// </summary>
        public virtual bool IsCloudMode => CloudLocation?.ToLower().Contains(".bravatia.com") ?? false;

        /// <summary>
        /// if IsCloudMode or security:enabled
        /// </summary>
        public bool UseSecurity
        {
            // Cloud mode forces true regardless of the stored flag, and the setter only changes
            // security:enabled, so assigning false in cloud mode still reads back true.
            get => IsCloudMode || GetValue<bool>(AUTHENTICATION_ENABLED);
            set => SetValue(AUTHENTICATION_ENABLED, value);
        }

        public bool UsePkceFlow{
            get => GetValue<bool>(USE_PKCE_FLOW);
            set => SetValue(USE_PKCE_FLOW, value);
        }
        
        public string CloudLocation
        {
            get => GetValue<string>(AUTHENTICATION_LOCATION);
            set => SetValue(AUTHENTICATION_LOCATION, value);
        }

        public string ClientId
        {
            get => GetValue<string>(AUTHENTICATION_CLIENT_ID);
            set => SetValue(AUTHENTICATION_CLIENT_ID, value);
        }

        public string ClientSecret
        {
            get => GetValue<string>(AUTHENTICATION_CLIENT_SECRET);
            set => SetValue(AUTHENTICATION_CLIENT_SECRET, value);
        }

        public bool EnableAuthFlow => UseSecurity && UsePkceFlow;

        /// <summary>
        /// Scope is used for authentication with bravatia-cloud
        /// </summary>
        public string Scope =>
            !IsCloudMode ? "bravatia.server.scope" : $"{"bravatia.server.scope"} {"bravatia.cloud.scope"}";

        public bool UseSsl
        {
            get => GetValue<bool>(USE_SSL);
            set => SetValue(USE_SSL, value);
        }

        public string CertificatePassword
        {
            // The stored value is kept encrypted; the getter decrypts the cached string on every
            // read.
            get => Encryptor.Decrypt(GetValue<string>(CERTIFICATE_PASSWORD));
            set => SetValue(CERTIFICATE_PASSWORD, Encryptor.Encrypt(value));
        }

        public string CertificatePath => Path.Combine(Directory.GetCurrentDirectory(), "ssl-certificate", "certificate.pfx");

        public string CertificateFolderPath => Path.Combine(Directory.GetCurrentDirectory(), "ssl-certificate");
        
        /// <summary>
        /// Short-circuits, so the file check and the decryption happen only when UseSsl is true.
        /// </summary>
        public bool HasValidSslConfig => UseSsl && File.Exists(CertificatePath) && !string.IsNullOrEmpty(CertificatePassword);

        public int Port => GetValue<int>(PORT);

        public bool ProhibitUsersFromChangingArcGisLevel
        {
            get => GetValue<bool>(PROHIBIT_USERS_FROM_CHANGING_ARCGIS_LEVEL);
            set => SetValue(PROHIBIT_USERS_FROM_CHANGING_ARCGIS_LEVEL, value);
        }

        public string DefaultArcGisLevelLocation
        {
            get => GetValue<string>(DEFAULT_ARCGIS_LEVEL_LOCATION);
            set => SetValue(DEFAULT_ARCGIS_LEVEL_LOCATION, value);
        }

        public bool ShowNamedLicenseUsageInformation
        {
            get => GetValue<bool>(SHOW_NAMED_LICENSE_USAGE_INFORMATION);
            set => SetValue(SHOW_NAMED_LICENSE_USAGE_INFORMATION, value);
        }

        /// <summary>
        /// A new RedisConfig is built on each access from seven separately cached values.
        /// </summary>
        public RedisConfig Redis => new RedisConfig(
            GetValue<string>(REDIS_SERVER),
            GetValue<int>(REDIS_DEFAULT_DATABASE),
            new RedisChannelDetails(GetValue<string>(REDIS_AGENT_CONFIG_CHANNEL)),
            new RedisChannelDetails(GetValue<string>(REDIS_NOTIFICATIONS_CONFIG_CHANNEL)),
            new RedisChannelDetails(GetValue<string>(REDIS_LOG_WINDOW_CONFIG_CHANNEL)),
            new RedisChannelDetails(GetValue<string>(REDIS_PERSONAL_DASHBOARD_AGENT_ACTIONS_CONFIG_CHANNEL)),
            new RedisChannelDetails(GetValue<string>(REDIS_PROCESSES_CONFIG_CHANNEL)));
        

        /// <summary>
        /// Reads settings.json into a JObject, replaces the two ssl values, writes it back
        /// indented, and then updates the in-memory values.
        /// </summary>
        public async Task UpdateSslConfig(NewSslSettingsRequest settings, bool isDevelopment)
        {
            try
            {
                await _settingsFileSemaphore.WaitAsync();

                var settingsJsonPath = GetSettingsFilePath(isDevelopment);
                var jsonContent = JsonConvert.DeserializeObject<JObject>(await File.ReadAllTextAsync(settingsJsonPath));

                // If either path is missing from the file, SelectToken returns null and Replace
                // throws, which the catch rewraps.
                jsonContent.SelectToken("ssl.useSsl")!.Replace(settings.UseSsl);
                // The password is encrypted before it reaches the file, matching how the
                // CertificatePassword getter expects to find it.
                jsonContent.SelectToken("ssl.certificatePassword")!.Replace(Encryptor.Encrypt(settings.CertificatePassword));

                var updatedJson = JsonConvert.SerializeObject(jsonContent, Newtonsoft.Json.Formatting.Indented);

                await File.WriteAllTextAsync(settingsJsonPath, updatedJson);

                // Both setters evict their cache entries, so later reads return the new values
                // without reloading the file.
                UseSsl = settings.UseSsl;
                // A null password becomes an empty string in memory, and HasValidSslConfig then
                // treats the SSL config as invalid.
                CertificatePassword = settings.CertificatePassword ?? "";
            }
            catch (Exception e)
            {
                // The rewrapped exception keeps only the original message, not its type or stack
                // trace.
                throw new Exception("Failed to update settings.json file, Exception: " + e.Message);
            }
            finally
            {
                _settingsFileSemaphore.Release();
            }
        }

        /// <summary>
        /// Same read-replace-write sequence as UpdateSslConfig, for the single
        /// showNamedLicenseUsageInformation flag.
        /// </summary>
        public async Task UpdateUserLicenseUsageConfig(NamedUserLicenseUsageSettingsRequest settings, bool isDevelopment)
        {
            try
            {
                await _settingsFileSemaphore.WaitAsync();

                var settingsJsonPath = GetSettingsFilePath(isDevelopment);
                var jsonContent = JsonConvert.DeserializeObject<JObject>(await File.ReadAllTextAsync(settingsJsonPath));

                jsonContent.SelectToken("general.showNamedLicenseUsageInformation")!.Replace(settings.ShowUsageInformation);
                
                var updatedJson = JsonConvert.SerializeObject(jsonContent, Newtonsoft.Json.Formatting.Indented);
                                
                await File.WriteAllTextAsync(settingsJsonPath, updatedJson);

                ShowNamedLicenseUsageInformation = settings.ShowUsageInformation;
            }
            catch (Exception e)
            {
                throw new Exception("Failed to update settings.json file, Exception: " + e.Message);
            }
            finally
            {
                _settingsFileSemaphore.Release();
            }
        }

        /// <summary>
        /// Only the file changes here; the cached usePkceFlow value in this instance keeps its
        /// previous value.
        /// </summary>
        public async Task UpdateSecurityConfig(SecurityConfigRequest securityConfig, bool isDevelopment)
        {
            try
            {
                await _settingsFileSemaphore.WaitAsync();

                var settingsJsonPath = GetSettingsFilePath(isDevelopment);
                var jsonContent = JsonConvert.DeserializeObject<JObject>(await File.ReadAllTextAsync(settingsJsonPath));

                jsonContent.SelectToken("security.usePkceFlow")!.Replace(securityConfig.UsePkceFlow);
                
                var updatedJson = JsonConvert.SerializeObject(jsonContent, Newtonsoft.Json.Formatting.Indented);
                                
                await File.WriteAllTextAsync(settingsJsonPath, updatedJson);
            }
            catch (Exception e)
            {
                throw new Exception("Failed to update settings.json file, Exception: " + e.Message);
            }
            finally
            {
                _settingsFileSemaphore.Release();
            }
        }
        
        /// <summary>
        /// Writes both ArcGIS level settings to the file, then mirrors them into memory.
        /// </summary>
        public async Task UpdateArGisLevelLocationConfig(AdminArcGisLevelSettingsRequest securityConfig, bool isDevelopment)
        {
            try
            {
                await _settingsFileSemaphore.WaitAsync();

                var settingsJsonPath = GetSettingsFilePath(isDevelopment);
                var jsonContent = JsonConvert.DeserializeObject<JObject>(await File.ReadAllTextAsync(settingsJsonPath));

                jsonContent.SelectToken("general.prohibitUsersFromChangingArcGisLevel")!.Replace(
                    securityConfig.ProhibitUsersFromChangingArcGisLevel);

                // A null location is stored in the file as an empty string; otherwise the enum
                // member name is written.
                if (securityConfig.DefaultArcGisLevelLocation == null)
                {
                    jsonContent.SelectToken("general.defaultArcGisLevelLocation")!.Replace("");
                }
                else
                {
                    jsonContent.SelectToken("general.defaultArcGisLevelLocation")!.Replace(
                        Enum.GetName(typeof(ArcGisLevelLocationType), securityConfig.DefaultArcGisLevelLocation));
                }

                var updatedJson = JsonConvert.SerializeObject(jsonContent, Newtonsoft.Json.Formatting.Indented);
                                
                await File.WriteAllTextAsync(settingsJsonPath, updatedJson);

                // On a null nullable value ToString returns an empty string, so memory and file
                // agree; for a defined member it gives the same name Enum.GetName wrote.
                DefaultArcGisLevelLocation = securityConfig.DefaultArcGisLevelLocation.ToString();
                ProhibitUsersFromChangingArcGisLevel = securityConfig.ProhibitUsersFromChangingArcGisLevel;
            }
            catch (Exception e)
            {
                throw new Exception("Failed to update settings.json file, Exception: " + e.Message);
            }
            finally
            {
                _settingsFileSemaphore.Release();
            }
        }

        /// <summary>
        /// Resolves the directory of the executing assembly from its CodeBase URI, unescaping
        /// characters such as %20.
        /// </summary>
        private string GetSettingsFilePath(bool isDevelopment)
        {
            var url = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            var path = Uri.UnescapeDataString(url.Path);
            string? directoryName = Path.GetDirectoryName(path);

            const string settingsFileName = "settings.json";
            // In development, an output folder /repo/App/bin/Debug/net6.0 leads, four levels up,
            // to /repo/BravaTia.Shared.Config/settings.json.
            return isDevelopment
                ? Path.Combine(directoryName, "..", "..", "..", "..", "BravaTia.Shared.Config", settingsFileName)
                : Path.Combine(directoryName, settingsFileName);
        }

        private T GetValue<T>(string key) where T : IConvertible
        {
            try
            {
                // Blocks synchronously, so this lock is not held across awaits and stays
                // independent of the file semaphore.
                _dictSetValueSemaphore.Wait();

                if (_settings.ContainsKey(key))
                    return (T)_settings[key];

                // A missing key gives null, which converts to null for string but makes
                // Convert.ChangeType throw for int or bool; nothing is cached then.
                string stringValue = Configuration[key];
                // Conversion uses the current culture, so "8443" becomes 8443 and "true" becomes
                // true.
                var value = Get<T>(stringValue);
                _settings.Add(key, value);

                return value;
            }
            finally
            {
                _dictSetValueSemaphore.Release();
            }
        }

        private void SetValue(string key, object? value)
        {
            try
            {
                _dictSetValueSemaphore.Wait();

                // Writes the value to the loaded configuration providers in memory, not to
                // settings.json; booleans are stored as "True" or "False", which convert back.
                Configuration[key] = value?.ToString();

                // Evicting the entry makes the next GetValue reconvert from the configuration
                // instead of returning the old value.
                if (_settings.ContainsKey(key))
                {
                    _settings.Remove(key);
                }
            }
            finally
            {
                _dictSetValueSemaphore.Release();
            }
        }
        private T Get<T>(string _key)
        {
            return (T)Get(_key, typeof(T));
        }

        /// <summary>
        /// Unwraps Nullable types so that, for example, int? converts the string as int.
        /// </summary>
        private object Get(string _toparse, Type _t)
        {
            Type u = Nullable.GetUnderlyingType(_t);
            if (u != null)
            {
                _t = u;
            }
            return Convert.ChangeType(_toparse, _t);
        }

        /// <summary>
        /// Translates legacy PascalCase keys from the decrypted auth config to camelCase.
        /// Falls back to original json if parsing fails.
        /// </summary>
        private static string NormalizeDecryptedAuthJson(string json)
        {
            try
            {
                var obj = JObject.Parse(json);
                var normalized = new JObject();

                // Lookup ignores case, so "clientid" and "ClientId" both map to clientId, and a
                // later duplicate overwrites an earlier one.
                var keyMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    { "ClientId", AUTHENTICATION_CLIENT_ID },
                    { "Secret",  AUTHENTICATION_CLIENT_SECRET },
                    { "DateCreated", "dateCreated" },
                    { "CloudLocation", AUTHENTICATION_LOCATION },
                };

                // Unmapped properties keep their names; {"ClientId":"a","Secret":"b","X":1}
                // becomes {"clientId":"a","clientSecret":"b","X":1}.
                foreach (var prop in obj.Properties())
                {
                    if (keyMap.TryGetValue(prop.Name, out var canonical))
                        normalized[canonical] = prop.Value;
                    else
                        normalized[prop.Name] = prop.Value;
                }

                return normalized.ToString(Newtonsoft.Json.Formatting.None);
            }
            catch
            {
                // Returning the input unchanged leaves any parse problem to surface when the
                // configuration is built.
                return json;
            }
        }
    }
}
