using Newtonsoft.Json;

namespace BravaTia.ExtPlatformService.Models.Response
{
    /// <summary>
    /// The status the ETL posts while it runs, e.g. "Sync started successfully" or "Sync completed".
    /// </summary>
    public class EtlResponse
    {
        public int SyncId { get; set; }
        public string SyncStatus { get; set; }

        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
