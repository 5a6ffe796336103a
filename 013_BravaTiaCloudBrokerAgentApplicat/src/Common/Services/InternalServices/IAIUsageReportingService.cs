/*
 * Collects AI usage from one plugin for a credential and sends it; compression is off by default.
 */
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Interfaces;

namespace BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;

public interface IAIUsageReportingService
{
    Task CollectAndSendAsync(IAIUsagePlugin aiUsagePlugin, int credentialId, bool compress = false);
}
