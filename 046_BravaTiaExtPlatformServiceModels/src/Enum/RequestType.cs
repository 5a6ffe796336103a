namespace BravaTia.ExtPlatformService.Models.Enum
{
    /// <summary>
    /// Each name is the type attribute of the XML MESSAGE it is sent as.
    /// </summary>
    public enum RequestType
    {
        Sync,
        KeepAlive
    }
}
