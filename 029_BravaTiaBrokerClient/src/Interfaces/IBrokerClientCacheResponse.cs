/*
 * Contract for reading command responses back from the cache by tenant id and command id. One
 * method returns an untyped dynamic result, and the others return a specific response type each:
 * command result, LAC rule deployment, LAC enable, LAC asset publish, license file deployment and
 * LAC monitoring stop. Every result is nullable.
 */
using BravaTia.BrokerClient.Models.Command;
using BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommandResponse;
using BravaTia.BrokerClient.Models.NewBrokerCommand.Response;

namespace BravaTia.BrokerClient.Interfaces;

public interface IBrokerClientCacheResponse
{
    Task<dynamic?> GetResponseAsync(string tenantId, string commandId);
    Task<BrokerCommandResultResponse?> GetBrokerCommandResultResponseAsync(string tenantId, string commandId);
    Task<DeployLacRulesCommandResponse?> GetDeployLacRulesCommandResponseAsync(string tenantId, string commandId);
    Task<EnableLacResponse?> GetEnableLacResponseAsync(string tenantId, string commandId);
    Task<PublishLacAssetResponse?> GetPublishLacAssetResponseAsync(string tenantId, string commandId);
    Task<DeployLicenseFileResponse?> GetDeployLicenseFileResponseAsync(string tenantId, string commandId);
    Task<StopMonitoringLacResponse?> GetStopMonitoringLacResponseAsync(string tenantId, string commandId);
}
