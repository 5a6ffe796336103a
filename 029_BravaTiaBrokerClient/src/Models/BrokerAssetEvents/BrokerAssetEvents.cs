using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models.BrokerAssetEvents;

/// <summary>
/// Broker server data
/// </summary>
public class BrokerAssetServer
{
    public string Host { get; set; } = null;
    
    /// <summary>
    /// This time is not nullable and not re-tagged, so it keeps whatever Kind the deserializer
    /// gives.
    /// </summary>
    public DateTime ServerLocalTime { get; set; }
    
    public string TimeZone { get; set; } = null;
}

/// <summary>
/// Broker asset event
/// </summary>
public class BrokerAssetPort
{
    /// <summary>
    /// The port assigned. Mandatory field
    /// </summary>
    public int Port { get; set; }

    public bool IsActive { get; set; }

    /// <summary>
    /// Defines log handling of a port
    /// If false, the additional details (servers & port on server) are required
    /// </summary>
    public bool HasLicenseFile { get; set; }

    public bool IsFailoverInstance { get; set; }
    
    /// <summary>
    /// Load monitoring type for the port
    /// </summary>
    public string LmType { get; set; } = null;

    /// <summary>
    /// License server response rate to status requests
    /// </summary>
    public int SampleRate { get; set; } = 0;

    /// <summary>
    /// Defaults to FLEXlm when the sender omits it.
    /// </summary>
    public BrokerOutPutFormat OutputFormat { get; set; } = BrokerOutPutFormat.FLEXlm;

    // Concurrently watched vendors
    public List<string> Vendors { get; set; } = null;
}
