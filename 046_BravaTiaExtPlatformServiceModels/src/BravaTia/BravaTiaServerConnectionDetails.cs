namespace BravaTia.ExtPlatformService.Models.BravaTia
{
    /// <summary>
    /// The BravaTia server's database as the ETL must reach it, and the sync it runs for.
    /// </summary>
    public class BravaTiaServerConnectionDetails : BaseResponse
    {
        public string DbType { get; set; }
        public string Host { get; set; }
        public string InstanceName { get; set; }
        public string Port { get; set; }
        public string DbName { get; set; }
        public bool IntegratedSecurity { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool? Encrypt { get; set; }
        public bool? TrustServerCertificate { get; set; }
        public int SyncId { get; set; }
        public string CustomerName { get; set; }
    }
}
