/*
 * Exposes the LDAP service's settings as typed, read-only properties that implement
 * ILdapServiceAppConfig by passing a key and a literal value to the GetInt, GetBool and GetString
 * getters inherited from AppConfig. Every property is expression-bodied, so each read calls the
 * getter again and nothing is cached in this class. Callers therefore see whatever the base class
 * returns at the moment of access.
 */
namespace BravaTia.Ldap.Common
{
    using BravaTia.Ldap.Models.Interface;

    public class LdapServiceAppConfig : AppConfig, ILdapServiceAppConfig
    {
        public int ApiVersion => GetInt("ApiVersion", 1);
        public bool UseHttpsRedirection => GetBool("UseHttpsRedirection", true);

        /// <summary>
        /// The unit is carried only in the name, so interval settings here mix hours, seconds and
        /// milliseconds.
        /// </summary>
        public int ActiveUsersRefreshIntervalHours => GetInt("ActiveUsersRefreshIntervalHours", 24);

        /// <summary>
        /// The credential and secret settings below are all read as strings with string.Empty
        /// passed as the second argument.
        /// </summary>
        public string AuthSecret => GetString("AuthSecret", string.Empty);
        public string AuthAgentUserName => GetString("AuthAgentUserName", string.Empty);
        public string AuthAgentUserPassword => GetString("AuthAgentUserPassword", string.Empty);
        public string AuthUiUserName => GetString("AuthUiUserName", string.Empty);
        public string AuthUiUserPassword => GetString("AuthUiUserPassword", string.Empty);
        public string SaasServiceUserLogin => GetString("SaasServiceUserLogin", string.Empty);
        public string SaasServiceUserPassword => GetString("SaasServiceUserPassword", string.Empty);
        public string AuthJalderenUserName => GetString("AuthJalderenUserName", string.Empty);
        public string AuthJalderenUserPassword => GetString("AuthJalderenUserPassword", string.Empty);

        public int TokenExpireMinutes => GetInt("TokenExpireMinutes", 120);
        public int SqlTimeoutSec => GetInt("SqlTimeoutSec", 60);

        /// <summary>
        /// This size is counted in characters, not bytes.
        /// </summary>
        public int StructureResultToJalderenChunkSizeChars => GetInt("StructureResultToJalderenChunkSizeChars", 1000);

        public int ScanResultJobScanIntervalSec => GetInt("ScanResultJobScanIntervalSec", 60);

        public string LogLevel => GetString("LogLevel", "Trace");

        public int CleanUpJobIntervalHours => GetInt("CleanUpJobIntervalHours", 24);
        public int SyncJobExpirationHours => GetInt("SyncJobExpirationHours", 24);

        public int FailedSyncCleanupJobTimeoutHours => GetInt("FailedSyncCleanupJobTimeoutHours", 6);

        public int JalderenApiRequestTimeoutSec => GetInt("JalderenApiRequestTimeoutSec", 360);
        public int JalderenApiRequestRetryTimes => GetInt("JalderenApiRequestRetryTimes", 100);
        public int JalderenApiRequestRetryIntervalSec => GetInt("JalderenApiRequestRetryIntervalSec", 30);
        public int JalderenSyncProcessExpirationSec => GetInt("JalderenSyncProcessExpirationSec", 3600);

        public bool SaasMode => GetBool("SaasMode", false);
        public string SaasApiUrl => GetString("SaasApiUrl", "");
        public int LdapCheckExpireSec => GetInt("LdapCheckExpireSec", 120);
        /// <summary>
        /// The key lacks the "Sec" suffix that the property name has, so configuration must use the
        /// key "LdapCheckWaitTimeout" to set this value.
        /// </summary>
        public int LdapCheckWaitTimeoutSec => GetInt("LdapCheckWaitTimeout", 120);
        /// <summary>
        /// This value is in milliseconds, unlike the two LDAP check settings above it, which are in
        /// seconds.
        /// </summary>
        public int LdapCheckResultIntervalMs => GetInt("LdapCheckResultIntervalMs", 500);
        public string DbUpgradeScriptsFolderPath => GetString("DbUpgradeScriptsFolderPath", "UpgradeScripts");
        /// <summary>
        /// The version is returned as a string, not parsed into a version type.
        /// </summary>
        public string CurrentDbVersion => GetString("CurrentDbVersion", "1.0.0.0");

        public string DevArtLic => GetString("DevArtLic","");
        public string BravaTiaApiPath => GetString("BravaTiaApiPath", "");

    }
}
