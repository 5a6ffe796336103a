using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Helpers.Extensions;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Models;

/// <summary>
/// Defaults apply when the caller omits a field: 30 second timeout, buffering on with 3 MB, status
/// Disabled.
/// </summary>
public record BrokerHubReceiverDto : MappingExtension.IMapTo<BrokerHubReceiver>
{
    /// <summary>
    /// Null for new receivers; existing ones are matched by data, not by this value.
    /// </summary>
    public int? Id { get; set; }
    public string Location { get; set; } = null!;
    public string ClientId { get; set; } = null!; 
    public string ClientSecret { get; set; } = null!;
    public int RequestTimeoutSeconds { get; set; } = 30;
    public bool AllowBuffering { get; set; } = true;
    public int BufferSizeInMb { get; set; } = 3;
    public BrokerhubreceiverConnectionStatus ConnectionStatus { get; set; } = BrokerhubreceiverConnectionStatus.Disabled;
    /// <summary>
    /// The state the receivers list checks on each read, as text, kept as the ConnectionStatus the
    /// UI shows ("Error", a check that threw, reads as Failed).
    /// </summary>
    public string? ConnectionState { get => ConnectionStatus.ToString(); set => ConnectionStatus = Enum.TryParse(value, out BrokerhubreceiverConnectionStatus status) ? status : BrokerhubreceiverConnectionStatus.Failed; }
    public string? ConnectionMessage { get; set; }
}
