using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;

namespace BravaTia.CloudBrokerAgent.Plugins.BaseModels.Interfaces;

/// <summary>
/// A plug-in that also reports AI token usage; lastSyncDate null asks for the full lookback.
/// </summary>
public interface IAIUsagePlugin
{
    Task<IList<AIUsageRecord>> GetAIUsageDataAsync(bool isForceSync, DateTime? lastSyncDate);
}
