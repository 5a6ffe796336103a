// BravaTia.CloudBrokerAgent.Domain/ValueObjects/ScanStatus.cs

using BravaTia.CloudBrokerAgent.Domain.Enums;

namespace BravaTia.CloudBrokerAgent.Domain.ValueObjects;

public record ScanStatus
{
    public const string InitialScanStatus = "Synchronization process initiated for the credential.";
    /// <summary>
    /// Each new instance starts as Unknown with the initiation message, and LastUpdate is set to
    /// the UTC time of creation.
    /// </summary>
    public ScanStatus()
    {
        SetInitialStatus();
    }

    public SyncStatus Status { get; set; }

    /// <summary>
    /// Only SetLastUpdate changes this value, so setting Status or Message leaves it as it is.
    /// </summary>
    public DateTime LastUpdate { get; private set; } = DateTime.UtcNow;
    public string? Message { get; set; }

    private void SetInitialStatus()
    {
        Status     = SyncStatus.Unknown;
        Message    = InitialScanStatus;
    }

    public void SetLastUpdate(DateTime lastUpdate)
    {
        LastUpdate = lastUpdate;
    }

}
