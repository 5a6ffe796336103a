/*
 * Contract for managing jobs keyed by credential id and tenant id. It covers adding a job with its
 * sample rate options, triggering, inspecting and deleting a job, and scheduling one-time runs
 * after a delay, including a SaaS agent update and a plugin-specific configuration extraction.
 */
using BravaTia.CloudBrokerAgent.Application.Common.Models;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;

namespace BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Jobs;

public interface IPluginScanDataInquiryJob
{
    Task AddJobAsync(int credentialId, SampleRateOptions sampleRateOptions, string tenantId, CancellationToken cancellationToken);

    Task TriggerJobAsync(int credentialId, string tenantId, CancellationToken cancellationToken);

    JobInfoDto GetJobInfo(int credentialId, string tenantId);

    Task DeleteJobAsync(int credentialId, string tenantId);

    Task ScheduleOneTimeJobUpdateSaaSAgentAsync(TimeSpan delay);

    Task ScheduleOneTimeJobAsync(int credentialId, string tenantId, TimeSpan delay);

    Task ScheduleOneTimeJobForSpecificConfigurationExtractionAsync(int credentialId, string tenantId,
        PluginType pluginType, TimeSpan delay);
}
