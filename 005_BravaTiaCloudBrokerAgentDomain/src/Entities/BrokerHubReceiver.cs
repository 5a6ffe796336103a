/*
 * Stored settings for one broker hub destination: its location, client credentials and scope. By
 * default requests time out after 30 seconds and local buffering is on with a 3 MB limit.
 */
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Domain.Services;

namespace BravaTia.CloudBrokerAgent.Domain.Entities;

public class BrokerHubReceiver : BaseEntityExt
{
    public const string CollectionName = "brokerhubreceiver";
    public string? Location { get; set; }
    public string? ClientId { get; set; }
    public string? ClientSecret { get; set; }
    public string Scope { get; set; } = String.Empty;
    public int RequestTimeoutSeconds { get; set; } = 30;
    public bool AllowBuffering { get; set; } = true;
    public int BufferSizeInMb { get; set; } = 3;
}
