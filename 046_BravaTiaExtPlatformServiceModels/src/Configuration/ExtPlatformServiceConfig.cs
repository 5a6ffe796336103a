using System;

namespace BravaTia.ExtPlatformService.Models.Configuration
{
    /// <summary>
    /// The "Config" section: the BravaTia server connection, the ETL and the job settings.
    /// JalderenApiUser and JalderenApiPassword are stored encrypted with EncryptKeys.
    /// </summary>
    public class ExtPlatformServiceConfig
    {
        public string JalderenApiUrl { get; set; }
        public string JalderenApiUser { get; set; }
        public string JalderenApiPassword { get; set; }
        public bool JalderenApiUseAcl { get; set; }
        public int DefaultHttpPort { get; set; }
        public int SyncRequestTimeoutSec { get; set; }
        public int KeepAliveRunIntervalSec { get; set; }
        public bool EnableSync { get; set; }
        public string SyncTime { get; set; }
        public bool AllowRunEtlInDisconnectedMode { get; set; }
        public string KettlePropertiesFile { get; set; }
        public string EtlCommandFilePath { get; set; }
        public string EtlProcessName { get; set; }
        public string EtlProcessCommandLine { get; set; }
        public string EtlLogFilePath { get; set; }
        public int EtlLogFileReadDelaySec { get; set; }
        public string ServiceNowUrlPath { get; set; }

        /// <summary>
        /// The server's XML message address: the saved address itself when it already ends in
        /// /BravaTiaServer, otherwise the saved address with /BravaTiaServer added.
        /// </summary>
        public string GetJalderenUrl()
        {
            if (string.IsNullOrWhiteSpace(JalderenApiUrl) || JalderenApiUrl.TrimEnd('/').EndsWith("/BravaTiaServer", StringComparison.OrdinalIgnoreCase))
                return JalderenApiUrl;
            return JalderenApiUrl.TrimEnd('/') + "/BravaTiaServer";
        }
    }
}
