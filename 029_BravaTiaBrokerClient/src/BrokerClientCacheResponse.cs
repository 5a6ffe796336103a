/*
 * Reads back broker command responses that the consumer handler cached under tenant-and-command
 * keys. GetResponseAsync is the general entry point. GetMessageTypeAsync scans Redis for a key
 * matching the tenant and command and takes the key's tail as the message type. The switch then
 * dispatches to the typed getter whose type name appears in that tail. Each typed getter rebuilds
 * the exact key with its own type name and reads it through GetAndRemoveAsync, so a read only
 * succeeds after the handler has written with the same BrokerCommandCacheKey layout.
 */
using BravaTia.BrokerClient.Constants;
using BravaTia.Infrastructure.Caching.Helpers;
using BravaTia.Infrastructure.Caching.Services.Interfaces;
using StackExchange.Redis;
using BravaTia.BrokerClient.Interfaces;
using BravaTia.BrokerClient.Models;
using BravaTia.BrokerClient.Models.Command;
using BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommandResponse;
using BravaTia.BrokerClient.Models.NewBrokerCommand.Response;

namespace BravaTia.BrokerClient;

public class BrokerClientCacheResponse : IBrokerClientCacheResponse
{
    private readonly IDistributedCacheService _cacheService;
    /// <summary>
    /// Used only to enumerate server keys when the type is unknown; typed reads go through
    /// _cacheService.
    /// </summary>
    private readonly IConnectionMultiplexer _connectionMultiplexer;

    public BrokerClientCacheResponse(IDistributedCacheService cacheService,
        IConnectionMultiplexer connectionMultiplexer)
    {
        _cacheService = cacheService;
        _connectionMultiplexer = connectionMultiplexer;
    }

    public async Task<BrokerCommandResultResponse?> GetBrokerCommandResultResponseAsync(string tenantId,
        string commandId)
    {
        try
        {
            // The third key part is the type name, the same nameof value the consumer handler
            // passes when caching, so both sides build the same key.
            var cacheKey = CacheConstants.BrokerCommandCacheKey(tenantId, commandId, nameof(BrokerCommandResultResponse));

            return await _cacheService.GetAndRemoveAsync<BrokerCommandResultResponse>(cacheKey);
        }
        catch (Exception)
        {
            // The original exception is not attached, so callers see only this message naming the
            // response type.
            throw new Exception($"Unable to fetch {nameof(BrokerCommandResultResponse)}");
        }
    }

    public async Task<DeployLacRulesCommandResponse?> GetDeployLacRulesCommandResponseAsync(string tenantId,
        string commandId)
    {
        try
        {
            var cacheKey = CacheConstants.BrokerCommandCacheKey(tenantId, commandId,
                nameof(DeployLacRulesCommandResponse));

            return await _cacheService.GetAndRemoveAsync<DeployLacRulesCommandResponse>(cacheKey);
        }
        catch (Exception)
        {
            throw new Exception($"Unable to fetch {nameof(DeployLacRulesCommandResponse)}");
        }
    }

    public async Task<EnableLacResponse?> GetEnableLacResponseAsync(string tenantId,
        string commandId)
    {
        try
        {
            var cacheKey = CacheConstants.BrokerCommandCacheKey(tenantId, commandId, nameof(EnableLacResponse));

            return await _cacheService.GetAndRemoveAsync<EnableLacResponse>(cacheKey);
        }
        catch (Exception)
        {
            throw new Exception($"Unable to fetch {nameof(EnableLacResponse)}");
        }
    }
    
    public async Task<PublishLacAssetResponse?> GetPublishLacAssetResponseAsync(string tenantId,
        string commandId)
    {
        try
        {
            var cacheKey = CacheConstants.BrokerCommandCacheKey(tenantId, commandId, nameof(PublishLacAssetResponse));

            return await _cacheService.GetAndRemoveAsync<PublishLacAssetResponse>(cacheKey);
        }
        catch (Exception)
        {
            throw new Exception($"Unable to fetch {nameof(PublishLacAssetResponse)}");
        }
    }

    public async Task<DeployLicenseFileResponse?> GetDeployLicenseFileResponseAsync(string tenantId,
        string commandId)
    {
        try
        {
            var cacheKey = CacheConstants.BrokerCommandCacheKey(tenantId, commandId, nameof(DeployLicenseFileResponse));

            return await _cacheService.GetAndRemoveAsync<DeployLicenseFileResponse>(cacheKey);
        }
        catch (Exception)
        {
            throw new Exception($"Unable to fetch {nameof(DeployLicenseFileResponse)}");
        }
    }
    
    public async Task<StopMonitoringLacResponse?> GetStopMonitoringLacResponseAsync(string tenantId,
        string commandId)
    {
        try
        {
            var cacheKey = CacheConstants.BrokerCommandCacheKey(tenantId, commandId, nameof(StopMonitoringLacResponse));

            return await _cacheService.GetAndRemoveAsync<StopMonitoringLacResponse>(cacheKey);
        }
        catch (Exception)
        {
            throw new Exception($"Unable to fetch {nameof(StopMonitoringLacResponse)}");
        }
    }

    /// <summary>
    /// Returns the typed response when one is found. It returns an ErrorResponse when no key
    /// exists, when the type is unrecognised, or when the typed getter returns null. It throws only
    /// when a lookup itself fails.
    /// </summary>
    public async Task<object> GetResponseAsync(string tenantId, string commandId)
    {
        try
        {
            var typeOfMessage = await GetMessageTypeAsync(tenantId, commandId);

            // Cases are tested top to bottom with Contains, so the first type name found in the
            // key tail wins. When no cached key exists, GetMessageTypeAsync returns an empty
            // string, which matches no case, falls to null and becomes an ErrorResponse below.
            object? response = typeOfMessage switch
            {
                { } s when s.Contains(nameof(StopMonitoringLacResponse)) => await GetStopMonitoringLacResponseAsync(tenantId, commandId),
                { } s when s.Contains(nameof(EnableLacResponse)) => await GetEnableLacResponseAsync(tenantId, commandId),
                { } s when s.Contains(nameof(PublishLacAssetResponse)) => await GetPublishLacAssetResponseAsync(tenantId, commandId),
                { } s when s.Contains(nameof(BrokerCommandResultResponse)) => await GetBrokerCommandResultResponseAsync(tenantId, commandId),
                { } s when s.Contains(nameof(DeployLacRulesCommandResponse)) => await GetDeployLacRulesCommandResponseAsync(tenantId, commandId),
                { } s when s.Contains(nameof(DeployLicenseFileResponse)) => await GetDeployLicenseFileResponseAsync(tenantId, commandId),

                _ => null
            };

            return response ?? new ErrorResponse(commandId, tenantId, $"Unable to fetch response");
        }
        catch (Exception)
        {
            throw new Exception($"Unable to fetch response");
        }
    }
    
    private async Task<string> GetMessageTypeAsync(string tenantId, string commandId)
    {
        // Keys are enumerated per server, so only the first configured endpoint is scanned and
        // keys held on other endpoints are not seen.
        var endpoint = _connectionMultiplexer.GetEndPoints()[0];
        var server = _connectionMultiplexer.GetServer(endpoint);
        var typeOfMessage = string.Empty;
        // The cache service stores every key under its service-name prefix, so the scan pattern
        // carries the same prefix.
        var pattern = CacheKeyBuilder.BuildFullKey(CacheKeyBuilder.ResolveServiceNamePrefix(), CacheConstants.KeyPattern(tenantId, commandId));
        // ToArray forces the whole pattern scan to finish before the count check.
        var keys = server.Keys(pattern: pattern).ToArray();

        // With several matches only the first is used; with none, the empty string is returned.
        if (keys.Length >= 1)
        {
            var keyToString = keys.First().ToString();
            // The slice starts at the last colon and keeps it. For example, a key ending
            // ":EnableLacResponse" yields ":EnableLacResponse", which the Contains checks still
            // match. A key with no colon would give LastIndexOf -1, and the range would throw.
            typeOfMessage = keyToString[ keyToString.LastIndexOf(':')..];
        }
        
        return typeOfMessage;
    }
}
