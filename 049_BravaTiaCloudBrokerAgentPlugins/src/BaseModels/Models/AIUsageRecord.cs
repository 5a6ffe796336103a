namespace BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;

/// <summary>
/// One AI model usage entry of a user on a day.
/// </summary>
public class AIUsageRecord
{
    public string User { get; set; }
    public DateTime Date { get; set; }
    public string Model { get; set; }
    public long InputTokens { get; set; }
    public long OutputTokens { get; set; }
    public long TotalTokens { get; set; }
    public decimal Cost { get; set; }
}
