/*
 * Bundles a scan result with the sync definition and the job data that go with it.
 */
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Models.Request
{
    public class SaveScanResultRequest
    {
        public SyncScanResult Result { get; set; }
        public SyncDef Sync { get; set; }
        public SyncJobData Job { get; set; }
    }
}
