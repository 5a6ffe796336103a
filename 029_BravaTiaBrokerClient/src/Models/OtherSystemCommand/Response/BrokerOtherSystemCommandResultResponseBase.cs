using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models.OtherSystemCommand.Response;

/// <summary>
/// Broker response base.
/// </summary>
public class BrokerOtherSystemCommandResultResponseBase
{
    /// <summary>
    /// Return command id.
    /// </summary>
    public string? ReturnCommandId { get; set; } = null;
    /// <summary>
    /// Information related with response.
    /// </summary>
    public string? Message { get; set; }
    /// <summary>
    /// Status of response.
    /// </summary>
    public BrokerCommandResultStatus Status { get; set; } = BrokerCommandResultStatus.OK;
    /// <summary>
    /// Id and Vendor echo the request that produced this result.
    /// </summary>
    public string? Id { get; set; } = null;
    public string? Vendor { get; set; } = null;
}
