/*
 * Caches each broker command response so BrokerClientCacheResponse can later read it back. The key
 * is built from the tenant, the response's id and a type name. The type comes from the message
 * metadata rather than the payload. The first case whose type name appears in the metadata string
 * decides how the JSON is deserialized and which id and type name go into the key.
 */
using Newtonsoft.Json;
using BravaTia.Infrastructure.Caching.Services.Interfaces;
using BravaTia.BrokerClient.Constants;
using BravaTia.BrokerClient.Interfaces;
using BravaTia.BrokerClient.Models.Command;
using BravaTia.BrokerClient.Models.NewBrokerCommand.Response;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;

namespace BravaTia.BrokerClient;

public class BrokerHubCommandConsumerHandler : IBrokerHubCommandConsumerHandler
{
    private readonly IDistributedCacheService _cacheService;


    public BrokerHubCommandConsumerHandler(IDistributedCacheService cacheService)
    {
        _cacheService = cacheService;
    }

    public async Task HandleCommandResponseAsync(string brokerCommandResponse, BravaTiaMessageMetadata metadata,
        CancellationToken cancellationToken)
    {
        // The type name passed here must equal the nameof value the reader uses for the same
        // response, since both sides build the key through BrokerCommandCacheKey. The value 60 is
        // handed to SetAsync along with the key and data.
        async Task CacheResponse(string tenantId, string id, string typeOfMessage, object data)
        {
            var cacheKey = CacheConstants.BrokerCommandCacheKey(tenantId, id, typeOfMessage);
            await _cacheService.SetAsync(cacheKey, data, 60, cancellationToken);
        }
        
        var typeOfMessage = metadata.TypeOfMessage;
        var tenantId = metadata.TenantId;

        // A null TypeOfMessage fails every { } pattern, and an unrecognised one matches no case,
        // so in both cases nothing is cached and no error is raised. Cases are tried in order and
        // only the first Contains match runs.
        switch (typeOfMessage)
        {
            case { } s when s.Contains(nameof(StopMonitoringLacResponse)):
                var stopMonitoringLacResponse =
                    JsonConvert.DeserializeObject<StopMonitoringLacResponse>(brokerCommandResponse);
                // If the payload deserializes to null, reading .Id throws. That exception reaches
                // the consumer loop's catch and is logged there.
                await CacheResponse(tenantId, stopMonitoringLacResponse.Id, nameof(StopMonitoringLacResponse),
                    stopMonitoringLacResponse);
                break;
                
            case { } s when s.Contains(nameof(EnableLacResponse)):
                var enableLacResponse =
                    JsonConvert.DeserializeObject<EnableLacResponse>(brokerCommandResponse);
                await CacheResponse(tenantId, enableLacResponse.Id, nameof(EnableLacResponse),
                    enableLacResponse);
                break;
                
            case { } s when s.Contains(nameof(PublishLacAssetResponse)):
                var publishLacAssetResponse =
                    JsonConvert.DeserializeObject<PublishLacAssetResponse>(brokerCommandResponse);
                await CacheResponse(tenantId, publishLacAssetResponse.Id, nameof(PublishLacAssetResponse),
                    publishLacAssetResponse);
                break;
            
            case {} s when s.Contains(nameof(BrokerCommandResultResponse)):
                var brokerCommandResultResponse =
                    JsonConvert.DeserializeObject<BrokerCommandResultResponse>(brokerCommandResponse);
                // This response is keyed by its nested Command.Id rather than a top-level Id, so
                // the reader must be called with the command's id to find it.
                await CacheResponse(tenantId, brokerCommandResultResponse.Command.Id
                    , nameof(BrokerCommandResultResponse), brokerCommandResultResponse);
                break;
            
            case {} s when s.Contains(nameof(Models.LAC.DeployLacRulesCommandResponse.DeployLacRulesCommandResponse)):
                var deployLacRulesCommandResponse =
                    JsonConvert.DeserializeObject<StopMonitoringLacResponse>(brokerCommandResponse);
                await CacheResponse(tenantId, deployLacRulesCommandResponse.Id
                    , nameof(Models.LAC.DeployLacRulesCommandResponse.DeployLacRulesCommandResponse), deployLacRulesCommandResponse);
                break;
            
            case {} s when s.Contains(nameof(DeployLicenseFileResponse)):
                var deployLicenseFileResponse =
                    JsonConvert.DeserializeObject<EnableLacResponse>(brokerCommandResponse);
                await CacheResponse(tenantId, deployLicenseFileResponse.Id
                    , nameof(DeployLicenseFileResponse), deployLicenseFileResponse);
                break;
        }
    }
}
