namespace BravaTia.BrokerClient.Models.OtherSystemCommand.Request;

/// <summary>
/// Broker request base.
/// </summary>
public class BrokerOtherSystemCommandRequestBase
{
    /// <summary>
    /// Command id.
    /// </summary>
    public string? Id { get; set; } = null;
    /// <summary>
    /// SaaS vendor.
    /// </summary>
    public string? Vendor { get; set; } = null;
    /// <summary>
    /// Hostname.
    /// </summary>
    public string? Hostname { get; set; } = null;
    /// <summary>
    /// Port.
    /// </summary>
    public int Port { get; set; }
}
