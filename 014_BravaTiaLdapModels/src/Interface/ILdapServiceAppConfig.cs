/*
 * Declares the service's application settings as get-only properties, so consumers can read
 * configuration through this interface but never change it. The values span authentication names,
 * passwords and token lifetime, timeouts and intervals, API path strings, and Kafka consumer and
 * producer configs with their topic names. They also include feature switches, cloud settings and
 * upgrade or post-install folders.
 */
using Confluent.Kafka;

namespace BravaTia.Ldap.Models.Interface;

public interface ILdapServiceAppConfig
{
    bool UseHttpsRedirection { get; }
    int ActiveUsersRefreshIntervalHours { get; }
    string AuthSecret { get; }
    string AuthAgentUserName { get; }
    string AuthAgentUserPassword { get; }
    string AuthUiUserName { get; }
    string AuthUiUserPassword { get; }
    string SaasServiceUserLogin { get; }
    string SaasServiceUserPassword { get; }
    string AuthJalderenUserName { get; }
    string AuthJalderenUserPassword { get; }
    /// <summary>
    /// Integer timing settings carry their unit in the name (Minutes, Sec, Ms or Hours). Callers
    /// must convert accordingly, since mixing units silently changes timing.
    /// </summary>
    int TokenExpireMinutes { get; }
    int SqlTimeoutSec { get; }
    /// <summary>
    /// This chunk size is counted in characters, not bytes or items.
    /// </summary>
    int StructureResultToJalderenChunkSizeChars { get; }
    int ScanResultJobScanIntervalSec { get; }
    string LogLevel { get; }
    int CleanUpJobIntervalHours { get; }
    int SyncJobExpirationHours { get; }
    int FailedSyncCleanupJobTimeoutHours { get; }
    int DsaJobUnchangedStatusHours { get; }
    int JalderenApiRequestTimeoutSec { get; }
    int JalderenApiRequestRetryTimes { get; }
    int JalderenApiRequestRetryIntervalSec { get; }
    int JalderenSyncProcessExpirationSec { get; }
    bool SaasMode { get; }
    string SaasApiUrl { get; }
    int ApiVersion { get; }
    int LdapCheckExpireSec { get; }
    int LdapCheckWaitTimeoutSec { get; }
    int LdapCheckResultIntervalMs { get; }
    string DbUpgradeScriptsFolderPath { get; }
    string CurrentDbVersion { get; }
    string BravaTiaApiActiveUsers { get; }
    string BravaTiaApiSaveStructureResult { get; }
    string BravaTiaApiSaveLdap { get; }
    string BravaTiaApiJobStatus { get; }
    string BravaTiaApiRequestApprove { get; }
    string BravaTiaApiTestConnection { get; }
    string BravaTiaApiApprovedRequest { get; }
    string GetCloudCustomersPath { get; }
    string GetCloudMasterIdsPath { get; }
    string GetCloudActiveProductsPath { get; }
    string PatchCloudAccountPath { get; }
    string GetServerUrlFromCloudPath { get; }
    int HttpTimeoutSec { get; }
    string CloudDssDbPrefix { get; }
    /// <summary>
    /// Unlike the numeric timing settings around it, this seconds value is typed as a string, so it
    /// must be parsed before use.
    /// </summary>
    string CloudCreateResourceJobSeconds { get; }
    int CloudProductActivationTimeoutSeconds { get; }
    string GetSecurityPropertiesUrl { get; }
    /// <summary>
    /// QuartzConfigs and KafkaConfigs are raw strings, kept separate from the typed Confluent.Kafka
    /// ConsumerConfig and ProducerConfig properties further down.
    /// </summary>
    string QuartzConfigs { get; }
    string KafkaConfigs { get; }
    bool UseDirectoryWorker { get; }
    string AuthAuthority { get; }
    string AuthClientId { get; }
    string AuthClientSecret { get; }
    string AuthScope { get; }
    string AuthGrantType { get; }
    /// <summary>
    /// AuthRequestTimeout and AuthEnableSecurity are strings even though they name a duration and a
    /// switch, so callers must parse them.
    /// </summary>
    string AuthRequestTimeout { get; }
    string AuthTokenEndpoint { get; }
    string AuthEnableSecurity { get; }
    string AuthClientName { get; }
    string AuthAudience { get; }
    string ToolsFolder { get; }
    string PostInstallFolder { get; }
    string PostInstallScriptName { get; }
    string PostInstallParameters { get; }
    bool AuditEnabled { get; }
    /// <summary>
    /// Three separate ConsumerConfig properties and one ProducerConfig allow each consumer to carry
    /// its own Kafka settings.
    /// </summary>
    ConsumerConfig ConsumerConfig { get; }
    ConsumerConfig ProductActivationConsumerConfig { get; }
    ConsumerConfig AccountStatusConsumerConfig { get; }
    ProducerConfig ProducerConfig { get; }
    /// <summary>
    /// Connector switches and batch size sit beside the plain-string topic names that follow.
    /// </summary>
    bool UseDsConnector { get; }
    bool UseLdapConnector { get; }
    int DsRequestRowsBatchSize { get; }
    bool UseSpecialActivationMechanism { get; }
    bool HandleCloudAccountStatusChanges { get; }
    bool RunDelayedDbUpgrade { get; }
    string DssTopic { get; }
    string ProductActivationTopic { get; }
    string ProductActivationStatusTopic { get; }
    string AccountEventsStatusTopic { get; }
    string OdsTopic { get; }
    string LdapConnectorTopic { get; }
    string NotificationServiceTopic { get; }
    string UgsApiActiveUsers { get; }
    string UgsApiConnectivityCheck { get; }
}
