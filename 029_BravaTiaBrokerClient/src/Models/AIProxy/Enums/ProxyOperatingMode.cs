namespace BravaTia.BrokerClient.Models.AIProxy.Enums
{
    /// <summary>
    /// Represents the different modes in which a proxy can operate.
    /// </summary>
    
    public enum ProxyOperatingMode
    {
        Passthrough = 0,
        Managed = 1,
        Portal = 2,
        Proxy = 3
    }


    
}
