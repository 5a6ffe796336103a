using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Agent.Models
{
    /// <summary>
    /// Outcome of uploading a scan result in chunks.
    /// </summary>
    public class SendScanResult
    {
        public SyncJobStatus Status { get; set; }
        public int ChunksCount { get; set; }
    }
}
