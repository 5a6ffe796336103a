using BravaTia.CloudBrokerAgent.Domain.Interfaces;

namespace BravaTia.CloudBrokerAgent.Plugins.Plugins.CursorAi.Models;

/// <summary>
/// Kept with a Cursor AI credential: when its AI usage was last sent.
/// </summary>
public class CursorAiMetadata : IPluginMetadata
{
    public DateTime? LastAIUsageSyncTime { get; set; }
}
