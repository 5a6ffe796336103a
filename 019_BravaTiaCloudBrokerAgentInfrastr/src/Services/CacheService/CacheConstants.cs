/*
 * Builds the memory-cache key under which a BrokerHub connector token is stored for one receiver.
 */
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Services.CacheService;

public static class CacheConstants
{
    private const string BrokerHubConnectorTokenKey = "CloudBrokerConnectorTokenKey";

    public static string GetBrokerHubConnectorTokenKey(BrokerHubReceiver receiver)
    {
        // The key joins the fixed prefix with Id, Location, ClientSecret and ClientId, separated
        // by underscores, so changing any of these yields a different cache entry.
        return $"{BrokerHubConnectorTokenKey}_{receiver.Id}_{receiver.Location}_{receiver.ClientSecret}_{receiver.ClientId}";
    }
}
