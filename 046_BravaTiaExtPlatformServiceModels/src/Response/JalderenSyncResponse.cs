namespace BravaTia.ExtPlatformService.Models.Response
{
    /// <summary>
    /// Reply of the BravaTia server to a Sync message.
    /// </summary>
    public class JalderenSyncResponse
    {
    }
}
