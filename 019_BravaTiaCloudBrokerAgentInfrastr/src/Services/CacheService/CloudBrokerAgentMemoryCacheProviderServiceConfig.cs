/*
 * Registers the in-memory cache and a single shared CloudBrokerAgentCache instance for
 * ICloudBrokerAgentCache.
 */
using Microsoft.Extensions.DependencyInjection;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Services.CacheService;

internal static class CloudBrokerAgentMemoryCacheProviderServiceConfig
{
    public static IServiceCollection AdMemoryCacheProviderService(this IServiceCollection services)
    {
        services.AddMemoryCache();
        // Singleton lifetime means every consumer shares one cache.
        services.AddSingleton<ICloudBrokerAgentCache, CloudBrokerAgentCache>();

        return services;
    }
}
