namespace BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;

/// <summary>
/// One licensed feature: how many there are, how many are in use, by whom.
/// </summary>
public class Feature
{
    public string Name { get; set; }
    public string Version { get; set; }
    public int Total { get; set; }
    public int InUse { get; set; }
    public DateTime? ExpirationDate { get; set; }
    public List<Usage> Usages { get; set; } = [];
    public List<Allocation> Allocations { get; set; } = [];
}

public class Usage
{
    public string Username { get; set; }
    public string Workstation { get; set; }
    public int NumberOfLicenses { get; set; }
    public DateTime CreatedAt { get; set; }
}

public class Allocation
{
    public string Name { get; set; }
    public int NumberOfLics { get; set; }
    /// <summary>Milliseconds since the Unix epoch.</summary>
    public long StartTimeUtc { get; set; }
    public string WorkStation { get; set; }
}
