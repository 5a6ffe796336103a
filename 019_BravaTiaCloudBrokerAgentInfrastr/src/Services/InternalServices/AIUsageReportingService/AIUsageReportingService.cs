/*
 * Pulls new AI token usage records from a plugin, reshapes them into proxy usage records and sends
 * them to BrokerHub in batches. The last sync time is kept in the credential's CursorAiMetadata:
 * it bounds the plugin request and is advanced only after every batch has been sent. Any
 * exception, including a send failure partway through, is logged and swallowed, and then the
 * stored sync time stays unchanged, so the next run requests from the same starting point.
 */
using System.Globalization;
using Microsoft.Extensions.Logging;
using BravaTia.BrokerClient.Models.AIProxy;
using BravaTia.BrokerClient.Models.AIProxy.Enums;
using BravaTia.BrokerClient.Models.AIProxy.Usage;
using BravaTia.BrokerClient.Models.Enums;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.Services;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Interfaces;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;
using BravaTia.CloudBrokerAgent.Plugins.Plugins.CursorAi.Models;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices.AIUsageReportingService;

/// <summary>
/// Service responsible for collecting AI token usage data from a plugin and sending it to BrokerHub.
/// Uses incremental sync: tracks LastAIUsageSyncTime per credential and only requests new data.
/// </summary>
internal sealed class AIUsageReportingService : IAIUsageReportingService
{
    private readonly ILogger<AIUsageReportingService> _logger;
    private readonly IBrokerHubConnectorService _brokerHubConnectorService;
    private readonly IPersistorService _persistorService;
    /// <summary>
    /// Prefixed to the broker id to form each record's Hostname, for example "CursorAi-&lt;id&gt;".
    /// </summary>
    private const string HostnamePrefix = "CursorAi";
    /// <summary>
    /// Upper bound on records per BrokerHub request.
    /// </summary>
    private const int MaxRecordsPerBatch = 100;

    public AIUsageReportingService(
        ILogger<AIUsageReportingService> logger,
        IBrokerHubConnectorService brokerHubConnectorService,
        IPersistorService persistorService)
    {
        _logger = logger;
        _brokerHubConnectorService = brokerHubConnectorService;
        _persistorService = persistorService;
    }

    public async Task CollectAndSendAsync(IAIUsagePlugin aiUsagePlugin, int credentialId, bool compress = false)
    {
        try
        {
            // Load credential and its stored metadata to determine the last sync time
            Credential? dbCredential = _persistorService.GetCredentialById(credentialId);
            // A missing credential or missing metadata gives empty metadata, whose null sync time
            // requests the full lookback.
            CursorAiMetadata metadata = dbCredential != null
                ? CredentialMetadataService.GetMetadata<CursorAiMetadata>(dbCredential) ?? new CursorAiMetadata()
                : new CursorAiMetadata();

            // Request only records newer than the last sync time (null = full lookback)
            _logger.LogInformation(
                "Collecting AI token usage data for credential '{CredentialId}', since={Since}.",
                credentialId,
                metadata.LastAIUsageSyncTime?.ToString("o") ?? "null (full lookback)");

            // Captured before the plugin call, so records arriving while the call runs fall inside
            // the next run's window instead of before it.
            DateTime syncStartTime = DateTime.UtcNow;
            IList<AIUsageRecord> records = await aiUsagePlugin.GetAIUsageDataAsync(
                isForceSync: false,
                lastSyncDate: metadata.LastAIUsageSyncTime);

            _logger.LogInformation(
                "Collected {Count} AI token usage records for credential '{CredentialId}'.",
                records?.Count ?? 0,
                credentialId);

            // With nothing collected, the method returns before the sync time is updated.
            if (records == null || records.Count <= 0)
                return;

            // Read from the environment inside the try, so an unset variable ends up in the catch
            // below and nothing is sent.
            var brokerId = GetBrokerId();
            var mappedRecords = MapToAIProxyRecords(records, brokerId, credentialId);

            int totalSent = 0;

            // Chunk splits the list in order, so 250 records go out as batches of 100, 100 and 50,
            // logged as 100/250, 200/250 and 250/250.
            foreach (var chunk in mappedRecords.Chunk(MaxRecordsPerBatch))
            {
                var request = new AIProxyUsageBatchRequest
                {
                    GeneratorId = brokerId,
                    Source = BrokerSource.Agent,
                    Timezone = TimeZoneInfo.Local.StandardName,
                    ServerUtcTime = DateTime.UtcNow,
                    ServerLocalTime = DateTime.Now,
                    Records = [.. chunk]
                };

                // Batches are sent one at a time, and each waits for the previous send to finish.
                await _brokerHubConnectorService.SendAIUsageBatchRequestAsync(request, compress);
                totalSent += chunk.Length;

                _logger.LogInformation(
                    "Sent batch {Sent}/{Total} AI usage records to BrokerHub for credential '{CredentialId}'.",
                    totalSent,
                    mappedRecords.Count,
                    credentialId);
            }

            // Persist the last sync time so the next run collects only newer records
            metadata.LastAIUsageSyncTime = syncStartTime;
            // Without a stored credential the new sync time is not saved, so each run for that id
            // performs a full lookback.
            if (dbCredential != null)
            {
                CredentialMetadataService.SetMetadata(dbCredential, metadata);
                _persistorService.UpdateCredentialById(credentialId, dbCredential);
            }
        }
        catch (Exception ex)
        {
            // The error is only logged and not rethrown, so callers cannot tell a failed run from
            // an empty one.
            _logger.LogError(
                ex,
                "Error collecting AI token usage data for credential '{CredentialId}'.",
                credentialId);
        }
    }

    /// <summary>
    /// Maps each plugin record one to one, keeping the input order.
    /// </summary>
    private static List<AIProxyUsageRecord> MapToAIProxyRecords(
        IList<AIUsageRecord> records,
        string? brokerId,
        int credentialId)
    {
        // The user value fills both name and email, the record date fills both request and
        // response time, token counts are cast to int, and the credential id becomes the provider
        // config id as invariant-culture text.
        return records.Select(r => new AIProxyUsageRecord
        {
            UserIdentity = new UserIdentityInfo { UserName = r.User, UserEmail = r.User },
            LLMProviderType = LLMProviderType.CursorAi,
            OperatingMode = ProxyOperatingMode.Proxy,
            RequestTime = r.Date,
            ResponseTime = r.Date,
            Model = r.Model,
            InputTokens = (int)r.InputTokens,
            OutputTokens = (int)r.OutputTokens,
            TotalTokens = (int)r.TotalTokens,
            Cost = r.Cost,
            Hostname = $"{HostnamePrefix}-{brokerId}",
            LLMProviderConfigId = credentialId.ToString(CultureInfo.InvariantCulture)
        }).ToList();
    }

    private static string GetBrokerId()
    {
        // Reads the CloudBrokerAgentId environment variable; if it is unset, calling ToString on
        // null throws.
        return Environment.GetEnvironmentVariable("CloudBrokerAgentId")!.ToString();
    }
}
