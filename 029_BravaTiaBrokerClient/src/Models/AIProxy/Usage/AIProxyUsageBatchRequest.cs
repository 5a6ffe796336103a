namespace BravaTia.BrokerClient.Models.AIProxy.Usage;

/// <summary>
/// Represents a batch of AI Proxy usage records to be sent to the cloud broker agent
/// </summary>
public class AIProxyUsageBatchRequest : BaseAIProxyRequest
{
    /// <summary>
    /// List of all usage transactions in this batch
    /// </summary>
    public List<AIProxyUsageRecord> Records { get; set; } = new();
}
