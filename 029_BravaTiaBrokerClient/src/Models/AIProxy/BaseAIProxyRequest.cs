using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models.AIProxy;

public class BaseAIProxyRequest
{
    /// <summary>
    /// Source defaults to AIProxy so these requests are told apart from broker ones.
    /// </summary>
    public BrokerSource? Source { get; set; } = BrokerSource.AIProxy;

    private DateTime? _serverLocalTime;

    public DateTime? ServerLocalTime
    {
        get => _serverLocalTime;
        set
        {
            // A null assignment is ignored, so the time can't be cleared. Other values are tagged
            // Unspecified with the clock time kept.
            if (value != null)
                _serverLocalTime = DateTime.SpecifyKind(value.Value, DateTimeKind.Unspecified);
        }
    }
    public string GeneratorId { get; set; }
    
    /// <summary>
    /// UTC time when the transaction was generated/submitted
    /// This is the master timestamp for the entire transaction
    /// </summary>
    public DateTime? ServerUtcTime { get; set; }

    /// <summary>
    /// Timezone of the LLM proxy server.
    /// </summary>
    public string Timezone { get; set; }
}
