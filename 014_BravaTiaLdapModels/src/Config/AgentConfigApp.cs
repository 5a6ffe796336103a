/*
 * Gathers the agent's runtime settings from a configuration root into one object: API endpoint
 * paths, credentials, retry, chunking, threading and timeout values, and cloud, security-URL and
 * proxy options. The configuration constructor reads each value once from keys under the Settings
 * section. Proxy settings are the exception and are bound from their own top-level section. Values
 * are copied at construction, so later changes to the configuration do not reach an existing
 * instance. Most values stay as the raw strings found. Only four flags and two timeouts are
 * converted to bool or int, so a malformed value for one of those throws in the constructor rather
 * than where it is used.
 */
using Microsoft.Extensions.Configuration;
using BravaTia.Ldap.Models.Class;

namespace BravaTia.Ldap.Models.Config
{
    public class AgentConfigApp
    {
        public string ConfigPath { get; set; }
        public string RegisterApiPath { get; set; }
        public string GetApiConfigPath { get; set; }
        public string GetApiSyncDefPath { get; set; }
        public string GetApiSyncNowPath { get; set; }
        public string PostApiSyncJobPath { get; set; }
        public string GetApiDbEntitiesPath { get; set; }
        public string PostApiSaveEntitiesPath { get; set; }
        public string GetApiActiveUsersPath { get; set; }
        public string GetApiActiveComputersPath { get; set; }
        public string PostApiAuthPath { get; set; }
        /// <summary>
        /// This setting and the other counts, sizes, thread numbers and intervals declared as
        /// string are stored unparsed. Each caller must convert them, so a bad value such as "ten"
        /// only fails where it is read, and a missing key arrives as null.
        /// </summary>
        public string CountAttempts { get; set; }
        public string GetApiMissingChunks { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string LdapDirectoryScanRetryTimes { get; set; }
        public string LdapDirectoryScanRetryIntervalSec { get; set; }
        public string DataChunkSize { get; set; }
        public string DataChunkSizeCloud { get; set; }
        public string EntitiesUploadMaxThreads { get; set; }
        public string HttpTimeOutSeconds { get; set; }
        public string LdapCheckIntervalSec { get; set; }
        public string PostApiResetSyncNowPath { get; set; }
        public string GetApiChecksPath { get; set; }
        public string JwtFilePath { get; set; }
        public string GetApiRunningJobsPath { get; set; }
        public string LogLevel { get; set; }
        public string PostApiChecksItemsPath { get; set; }
        public string PostApiChecksDomainsPath { get; set; }
        public string SyncNowMonitoringJobIntervalSec { get; set; }
        public string PostApiFailJobPath { get; set; }
        public string GetApiAuthPath { get; set; }
        public string HttpProtocol { get; set; }
        /// <summary>
        /// Unlike the string settings, this flag is parsed once in the constructor from
        /// Settings:CloudMode.
        /// </summary>
        public bool CloudMode { get; set; }
        public string CloudApiUrl { get; set; }
        public string AuthFilePath { get; set; }
        public string CloudDssLocation { get; set; }
        public string GetApiSecurityProperties { get; set; }
        public bool UseCustomSecurityUrl { get; set; }
        public string CustomSecurityUrl { get; set; }
        public string QuartzJobsThreadsCount { get; set; }
        public string AzureUserBatchSize { get; set; }
        public string GoogleUserBatchSize { get; set; }
        public string OktaUserBatchSize { get; set; }
        /// <summary>
        /// The two client timeouts are the only numeric settings parsed to int up front; a missing
        /// key yields 0.
        /// </summary>
        public int GoogleClientTimeoutSec { get; set; }
        public int AzureAdClientTimeoutSec { get; set; }
        /// <summary>
        /// Bound from the root ProxySettings section rather than from a Settings:* key.
        /// </summary>
        public ProxySettings ProxySettings { get; set; }
        public bool SendOnlyChangedEntities { get; set; }
        public bool FlushMemory { get; set; }

        /// <summary>
        /// Each string property takes configuration["Settings:Name"] as is; a key absent from every
        /// provider gives null, not an empty string.
        /// </summary>
        public AgentConfigApp(IConfigurationRoot configuration)
        {
            ConfigPath = configuration["Settings:ConfigPath"];
            RegisterApiPath = configuration["Settings:RegisterApiPath"];
            GetApiConfigPath = configuration["Settings:GetApiConfigPath"];
            GetApiSyncDefPath = configuration["Settings:GetApiSyncDefPath"];
            PostApiSyncJobPath = configuration["Settings:PostApiSyncJobPath"];
            GetApiDbEntitiesPath = configuration["Settings:GetApiDbEntitiesPath"];
            PostApiSaveEntitiesPath = configuration["Settings:PostApiSaveEntitiesPath"];
            GetApiActiveUsersPath = configuration["Settings:GetApiActiveUsersPath"];
            GetApiActiveComputersPath = configuration["Settings:GetApiActiveComputersPath"];
            PostApiAuthPath = configuration["Settings:PostApiAuthPath"];
            UserName = configuration["Settings:UserName"];
            Password = configuration["Settings:Password"];
            CountAttempts = configuration["Settings:CountAttempts"];
            LdapDirectoryScanRetryTimes = configuration["Settings:LdapDirectoryScanRetryTimes"];
            LdapDirectoryScanRetryIntervalSec = configuration["Settings:LdapDirectoryScanRetryIntervalSec"];
            DataChunkSize = configuration["Settings:DataChunkSize"];
            DataChunkSizeCloud = configuration["Settings:DataChunkSizeCloud"];
            EntitiesUploadMaxThreads = configuration["Settings:EntitiesUploadMaxThreads"];
            GetApiMissingChunks = configuration["Settings:GetApiMissingChunks"];
            HttpTimeOutSeconds = configuration["Settings:HttpTimeOutSeconds"];
            PostApiResetSyncNowPath = configuration["Settings:PostApiResetSyncNowPath"];
            LdapCheckIntervalSec = configuration["Settings:LdapCheckIntervalSec"];
            GetApiChecksPath = configuration["Settings:GetApiChecksPath"];
            PostApiChecksItemsPath = configuration["Settings:PostApiChecksItemsPath"];
            PostApiChecksDomainsPath = configuration["Settings:PostApiChecksDomainsPath"];
            JwtFilePath = configuration["Settings:JwtFilePath"];
            GetApiRunningJobsPath = configuration["Settings:GetApiRunningJobsPath"];
            SyncNowMonitoringJobIntervalSec = configuration["Settings:SyncNowMonitoringJobIntervalSec"];
            GetApiSyncNowPath = configuration["Settings:GetApiSyncNowPath"];
            PostApiFailJobPath = configuration["Settings:PostApiFailJobPath"];
            LogLevel = configuration["Settings:LogLevel"];
            GetApiAuthPath = configuration["Settings:GetApiAuthPath"];
            HttpProtocol = configuration["Settings:HttpProtocol"];
            // Convert.ToBoolean turns a missing key (null) into false and accepts "true" or
            // "False" in any case. Text such as "1" or "yes" throws FormatException, which stops
            // construction.
            CloudMode = System.Convert.ToBoolean(configuration["Settings:CloudMode"]);
            CloudApiUrl = configuration["Settings:CloudApiUrl"];
            AuthFilePath = configuration["Settings:AuthFilePath"];
            CloudDssLocation = configuration["Settings:CloudDssLocation"];
            GetApiSecurityProperties = configuration["Settings:GetApiSecurityProperties"];
            UseCustomSecurityUrl = System.Convert.ToBoolean(configuration["Settings:UseCustomSecurityUrl"]);
            CustomSecurityUrl = configuration["Settings:CustomSecurityUrl"];
            QuartzJobsThreadsCount = configuration["Settings:QuartzJobsThreadsCount"];
            AzureUserBatchSize = configuration["Settings:AzureUserBatchSize"];
            GoogleUserBatchSize = configuration["Settings:GoogleUserBatchSize"];
            OktaUserBatchSize = configuration["Settings:OktaUserBatchSize"];
            // Convert.ToInt32 turns a missing key into 0, and "30" gives 30. Non-numeric text
            // throws FormatException.
            GoogleClientTimeoutSec = System.Convert.ToInt32(configuration["Settings:GoogleClientTimeoutSec"]);
            AzureAdClientTimeoutSec = System.Convert.ToInt32(configuration["Settings:AzureAdClientTimeoutSec"]);
            // ConfigurationBinder.Get returns null when the ProxySettings section is absent, so
            // readers of ProxySettings must allow for null.
            ProxySettings = configuration.GetSection("ProxySettings").Get<ProxySettings>();
            SendOnlyChangedEntities = System.Convert.ToBoolean(configuration["Settings:SendOnlyChangedEntities"]);
            FlushMemory = System.Convert.ToBoolean(configuration["Settings:FlushMemory"]);
        }

        /// <summary>
        /// Leaves every string and ProxySettings null, every bool false and both ints 0. Nothing is
        /// read from configuration.
        /// </summary>
        public AgentConfigApp()
        {
        }
    }
}
