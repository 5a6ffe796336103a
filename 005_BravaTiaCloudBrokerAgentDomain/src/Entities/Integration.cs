namespace BravaTia.CloudBrokerAgent.Domain.Entities;

/// <summary>
/// A configured SaaS integration, stored in the integrations database.
/// </summary>
public class Integration : BaseEntityExt
{
    public string Name { get; set; } = string.Empty;
    public string? Url { get; set; }
    public DateTime? LastRun { get; set; }
    public string? LastError { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime UpdatedAt { get; set; }
}
