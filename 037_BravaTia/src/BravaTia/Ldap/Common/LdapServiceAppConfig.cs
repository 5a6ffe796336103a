/*
 * Exposes the LDAP service's settings as typed read-only properties. Each property calls a
 * base-class getter with a key and, for many keys, a second fallback argument, so this class
 * stores no values of its own. Plain keys go through GetString, GetInt and GetBool. Sectioned keys
 * go through GetAuthValue, GetPostInstallValue and GetSectionValue. The Kafka producer and
 * consumer configs come from base helpers; when the KafkaSettings Security flag is true, their
 * SASL user name and password are passed through Encryptor.SafeDecrypt before being returned. An
 * instance is built either from a config path object or, through MakeByConfig, from an existing
 * IConfiguration.
 */
namespace BravaTia.Ldap.Common
{
    public class LdapServiceAppConfig : AppConfig, BravaTia.Ldap.Models.Interface.ILdapServiceAppConfig
    {
        /// <summary>
        /// Builds from the AppSettings member of the path object; Program uses this constructor
        /// with a new LdapServiceConfigPath, both in its static constructor and on the host path
        /// through DiBinder.
        /// </summary>
        public LdapServiceAppConfig(BravaTia.Ldap.Service.Infrastructure.LdapServiceConfigPath paths) : base(paths.AppSettings) { }

        /// <summary>
        /// Reachable from outside the class only through MakeByConfig, for callers that already
        /// hold an IConfiguration.
        /// </summary>
        private LdapServiceAppConfig(Microsoft.Extensions.Configuration.IConfiguration config) : base(config) { }

        /// <summary>
        /// Every expression-bodied property here calls its getter on each access; nothing is cached
        /// in this class.
        /// </summary>
        public int ApiVersion => GetInt("ApiVersion", 1);

        public bool UseHttpsRedirection => GetBool("UseHttpsRedirection", true);

        public int ActiveUsersRefreshIntervalHours => GetInt("ActiveUsersRefreshIntervalHours", 24);

        /// <summary>
        /// AuthSecret and the user name and password pairs below pass no second argument, unlike
        /// most numeric settings, so a missing key yields whatever GetString returns for that case.
        /// </summary>
        public string AuthSecret => GetString("AuthSecret");

        public string AuthAgentUserName => GetString("AuthAgentUserName");

        public string AuthAgentUserPassword => GetString("AuthAgentUserPassword");

        public string AuthUiUserName => GetString("AuthUiUserName");

        public string AuthUiUserPassword => GetString("AuthUiUserPassword");

        public string SaasServiceUserLogin => GetString("SaasServiceUserLogin");

        public string SaasServiceUserPassword => GetString("SaasServiceUserPassword");

        public string AuthJalderenUserName => GetString("AuthJalderenUserName");

        public string AuthJalderenUserPassword => GetString("AuthJalderenUserPassword");

        /// <summary>
        /// The fallback of 120 minutes is two hours.
        /// </summary>
        public int TokenExpireMinutes => GetInt("TokenExpireMinutes", 120);

        public int SqlTimeoutSec => GetInt("SqlTimeoutSec", 60);

        public int StructureResultToJalderenChunkSizeChars => GetInt("StructureResultToJalderenChunkSizeChars", 1000);

        public int ScanResultJobScanIntervalSec => GetInt("ScanResultJobScanIntervalSec", 60);

        public string LogLevel => GetString("LogLevel", "Trace");

        public int CleanUpJobIntervalHours => GetInt("CleanUpJobIntervalHours", 24);

        public int SyncJobExpirationHours => GetInt("SyncJobExpirationHours", 24);

        public int FailedSyncCleanupJobTimeoutHours => GetInt("FailedSyncCleanupJobTimeoutHours", 6);

        public int DsaJobUnchangedStatusHours => GetInt("DsaJobUnchangedStatusHours", 24);

        /// <summary>
        /// With the fallbacks, 100 retries spaced 30 seconds apart add up to 3000 seconds, or 50
        /// minutes, of intervals alone, before any 360-second request timeouts are counted.
        /// </summary>
        public int JalderenApiRequestTimeoutSec => GetInt("JalderenApiRequestTimeoutSec", 360);

        public int JalderenApiRequestRetryTimes => GetInt("JalderenApiRequestRetryTimes", 100);

        public int JalderenApiRequestRetryIntervalSec => GetInt("JalderenApiRequestRetryIntervalSec", 30);

        /// <summary>
        /// The fallback of 3600 seconds is one hour.
        /// </summary>
        public int JalderenSyncProcessExpirationSec => GetInt("JalderenSyncProcessExpirationSec", 3600);

        public bool SaasMode => GetBool("SaasMode", false);

        /// <summary>
        /// Falls back to an empty string rather than no value, so callers see "" when the key is
        /// absent.
        /// </summary>
        public string SaasApiUrl => GetString("SaasApiUrl", "");

        public int LdapCheckExpireSec => GetInt("LdapCheckExpireSec", 120);

        /// <summary>
        /// The key read is LdapCheckWaitTimeout, without the Sec suffix the property name carries,
        /// so the settings file must use that spelling.
        /// </summary>
        public int LdapCheckWaitTimeoutSec => GetInt("LdapCheckWaitTimeout", 120);

        /// <summary>
        /// With the fallbacks, polling every 500 ms inside a 120-second wait allows up to 240
        /// checks.
        /// </summary>
        public int LdapCheckResultIntervalMs => GetInt("LdapCheckResultIntervalMs", 500);

        public string DbUpgradeScriptsFolderPath => GetString("DbUpgradeScriptsFolderPath", "UpgradeScripts");

        public string CurrentDbVersion => GetString("CurrentDbVersion", "1.0.0.0");

        public string BravaTiaApiSaveStructureResult => GetString("BravaTiaApiSaveStructureResult");

        public string BravaTiaApiActiveUsers => GetString("BravaTiaApiActiveUsers");

        public string BravaTiaApiSaveLdap => GetString("BravaTiaApiSaveLdap");

        public string BravaTiaApiJobStatus => GetString("BravaTiaApiJobStatus");

        public string BravaTiaApiRequestApprove => GetString("BravaTiaApiRequestApprove");

        public string BravaTiaApiTestConnection => GetString("BravaTiaApiTestConnection");

        public string BravaTiaApiApprovedRequest => GetString("BravaTiaApiApprovedRequest");

        public string GetCloudCustomersPath => GetString("GetCloudCustomersPath");

        public string GetCloudMasterIdsPath => GetString("GetCloudMasterIdsPath");

        public string GetCloudActiveProductsPath => GetString("GetCloudActiveProductsPath");

        public string PatchCloudAccountPath => GetString("PatchCloudAccountPath");

        public string GetServerUrlFromCloudPath => GetString("GetServerUrlFromCloudPath");

        public string GetSecurityPropertiesUrl => GetString("GetSecurityPropertiesUrl");

        public int HttpTimeoutSec => GetInt("HttpTimeoutSec", 60);

        public string CloudDssDbPrefix => GetString("CloudDssDbPrefix", "");

        /// <summary>
        /// Returned as a string with an empty fallback, unlike the other second-count settings,
        /// which are ints.
        /// </summary>
        public string CloudCreateResourceJobSeconds => GetString("CloudCreateResourceJobSeconds", "");

        public int CloudProductActivationTimeoutSeconds => GetInt("CloudProductActivationTimeoutSeconds", 300);

        /// <summary>
        /// QuartzConfigs and KafkaConfigs are raw strings with empty fallbacks; no parsing happens
        /// here.
        /// </summary>
        public string QuartzConfigs => GetString("QuartzConfigs", "");

        public string KafkaConfigs => GetString("KafkaConfigs", "");

        public bool UseDirectoryWorker => GetBool("UseDirectoryWorker", false);

        public bool UseDsConnector => GetBool("UseDsConnector", false);

        public bool UseLdapConnector => GetBool("UseLdapConnector", false);

        public int DsRequestRowsBatchSize => GetInt("DsRequestRowsBatchSize", 100);

        public bool UseSpecialActivationMechanism => GetBool("UseSpecialActivationMechanism", false);

        public bool HandleCloudAccountStatusChanges => GetBool("HandleCloudAccountStatusChanges", false);

        public bool RunDelayedDbUpgrade => GetBool("RunDelayedDbUpgrade", false);

        /// <summary>
        /// These keys are read through GetAuthValue from the Auth section that AuthSectionExists
        /// checks, so once that section is emptied they no longer come from the file.
        /// </summary>
        public string AuthAuthority => GetAuthValue("Authority");
        public string AuthClientId => GetAuthValue("ClientId");
        public string AuthClientSecret => GetAuthValue("ClientSecret");
        public string AuthScope => GetAuthValue("Scope");
        public string AuthGrantType => GetAuthValue("GrantType");
        public string AuthRequestTimeout => GetAuthValue("RequestTimeout");
        public string AuthTokenEndpoint => GetAuthValue("TokenEndpoint");
        /// <summary>
        /// EnableSecurity stays a string, with "false" passed as its fallback, rather than being
        /// parsed to a bool.
        /// </summary>
        public string AuthEnableSecurity => GetAuthValue("EnableSecurity", "false");
        /// <summary>
        /// Inside the Auth section this key keeps its Auth prefix, unlike the neighbouring keys.
        /// </summary>
        public string AuthClientName => GetAuthValue("AuthClientName");
        public string AuthAudience => GetAuthValue("Audience");

        /// <summary>
        /// True while the file's Auth section still holds settings; Startup moves them to the
        /// database and then empties the section.
        /// </summary>
        public bool AuthSectionExists() => Config.GetSection("Auth").GetChildren().Any();
        /// <summary>
        /// Post-install paths and parameters come from their own section through
        /// GetPostInstallValue, with no fallback arguments.
        /// </summary>
        public string ToolsFolder => GetPostInstallValue("ToolsFolder");
        public string PostInstallFolder => GetPostInstallValue("PostInstallFolder");
        public string PostInstallScriptName => GetPostInstallValue("PostInstallScriptName");
        public string PostInstallParameters => GetPostInstallValue("PostInstallParameters");

        /// <summary>
        /// Reads Enabled under the Audit section as a bool through GetSectionValue, with no
        /// fallback argument.
        /// </summary>
        public bool AuditEnabled => GetSectionValue<bool>("Audit", "Enabled");

        /// <summary>
        /// The only way outside code reaches the private IConfiguration constructor.
        /// </summary>
        public static LdapServiceAppConfig MakeByConfig(Microsoft.Extensions.Configuration.IConfiguration configuration)
        {
            return new LdapServiceAppConfig(configuration);
        }

        /// <summary>
        /// Read again on every call, so it decides afresh in each Kafka helper below whether the
        /// SASL credentials get decrypted.
        /// </summary>
        public bool KafkaSecurity => GetSectionValue<bool>("KafkaSettings", "Security");
        public string OdsTopic => GetSectionValue<string>("KafkaSettings", "OdsTopic");
        public string DssTopic => GetSectionValue<string>("KafkaSettings", "DssTopic");
        public string ProductActivationTopic => GetSectionValue<string>("KafkaSettings", "ProductActivationTopic");
        public string ProductActivationStatusTopic => GetSectionValue<string>("KafkaSettings", "ProductActivationStatusTopic");
        public string AccountEventsStatusTopic => GetSectionValue<string>("KafkaSettings", "AccountEventsStatusTopic");
        public string LdapConnectorTopic => GetSectionValue<string>("KafkaSettings", "LdapConnectorTopic");
        public string NotificationServiceTopic => GetSectionValue<string>("KafkaSettings", "NotificationServiceTopic");
        /// <summary>
        /// The fallback of 200 MB is passed as a number of megabytes.
        /// </summary>
        public int MaxRequestBodySizeMegabytes => GetInt("MaxRequestBodySizeMegabytes", 200);
        public string UgsApiActiveUsers => GetString("UgsApiActiveUsers");
        public string UgsApiConnectivityCheck => GetString("UgsApiConnectivityCheck");

        /// <summary>
        /// The three consumer properties differ only in the section name passed on, and each access
        /// builds its config through GetConsumerConfigAuth.
        /// </summary>
        public Confluent.Kafka.ConsumerConfig ConsumerConfig => GetConsumerConfigAuth("ConsumerConfig");

        public Confluent.Kafka.ConsumerConfig ProductActivationConsumerConfig => GetConsumerConfigAuth("ProductActivationConsumerConfig");

        public Confluent.Kafka.ConsumerConfig AccountStatusConsumerConfig => GetConsumerConfigAuth("AccountStatusConsumerConfig");

        public Confluent.Kafka.ProducerConfig ProducerConfig => GetProducerConfigAuth();

        /// <summary>
        /// Takes the producer config from the base helper and returns it unchanged when
        /// KafkaSecurity is false.
        /// </summary>
        private Confluent.Kafka.ProducerConfig GetProducerConfigAuth()
        {
            var producerConfig = GetProducerConfig();
            if (!KafkaSecurity)
                return producerConfig;
            // Replaces the stored SASL user name and password with the results of SafeDecrypt, so
            // callers receive the decrypted values in the same object.
            producerConfig.SaslUsername = Encryptor.SafeDecrypt(producerConfig.SaslUsername);
            producerConfig.SaslPassword = Encryptor.SafeDecrypt(producerConfig.SaslPassword);
            return producerConfig;
        }

        /// <summary>
        /// Same flow as GetProducerConfigAuth, but for the consumer section named by the argument.
        /// </summary>
        private Confluent.Kafka.ConsumerConfig GetConsumerConfigAuth(string section)
        {
            var consumerConfig = GetConsumerConfig(section);
            if (!KafkaSecurity)
                return consumerConfig;
            consumerConfig.SaslUsername = Encryptor.SafeDecrypt(consumerConfig.SaslUsername);
            consumerConfig.SaslPassword = Encryptor.SafeDecrypt(consumerConfig.SaslPassword);
            return consumerConfig;
        }
    }
}
