namespace BravaTia.ExtPlatformService.Models.BravaTia
{
    /// <summary>
    /// A parsed reply of the BravaTia server's XML API.
    /// </summary>
    public abstract class BaseResponse
    {
    }
}
