namespace BravaTia.ExtPlatformService.Models.Request
{
    /// <summary>
    /// Body of a Sync message to the BravaTia server.
    /// </summary>
    public class JalderenSyncRequest
    {
    }
}
