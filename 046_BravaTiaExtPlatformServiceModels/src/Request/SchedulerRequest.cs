namespace BravaTia.ExtPlatformService.Models.Request
{
    /// <summary>
    /// SyncTime is the daily time of the sync as "HH:mm".
    /// </summary>
    public class SchedulerRequest
    {
        public bool EnableSync { get; set; }
        public string SyncTime { get; set; }
    }
}
