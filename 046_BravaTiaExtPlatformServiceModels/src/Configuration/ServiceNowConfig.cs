namespace BravaTia.ExtPlatformService.Models.Configuration
{
    /// <summary>
    /// The ServiceNow keys of the "Config" section: the import endpoints, relative to the instance
    /// URL, and how many days saved ServiceNow credentials are kept.
    /// </summary>
    public class ServiceNowConfig
    {
        public string ServiceNowInsertEndPoint { get; set; }
        public string ServiceNowTransformEndPoint { get; set; }
        public int CacheExpirationDuration { get; set; }
    }
}
