/*
 * Schedule reply: whether sync is on, with its time as text.
 */
namespace BravaTia.ExtPlatformService.Models.Response
{
    public class SyncSchedulerResponse : BaseApiResponse
    {
        public bool EnableSync { get; set; }
        public string SyncTime { get; set; }
    }
}
