/*
 * Registers BrokerHubConnectorService as IBrokerHubConnectorService, first as a transient service
 * and then as a typed HTTP client through the project's AddHttpClientExtended extension.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using BravaTia.CloudBrokerAgent.Application.Common.Models.Settings.BrokerHubConnector;
using BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.HttpClientExtension;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices.BrokerHubConnectorService;

internal static class BrokerHubConnectorServiceConfig
{
    public static IServiceCollection AddBrokerHubConnectorService(
        this IServiceCollection services)
    {
        // Each resolution creates a new instance.
        services.AddTransient<IBrokerHubConnectorService, BrokerHubConnectorService>();

        // The client timeout comes from RequestTimeoutSeconds in BrokerHubConnectorSettings, so a
        // value of 60 gives each BrokerHub request a 60-second limit, with settings resolved each
        // time a client is configured.
        services.AddHttpClientExtended<IBrokerHubConnectorService, BrokerHubConnectorService>(
            (serviceProvider, httpClient) =>
            {
                var settings = serviceProvider.GetRequiredService<IOptions<BrokerHubConnectorSettings>>().Value;
                httpClient.Timeout = TimeSpan.FromSeconds(settings.RequestTimeoutSeconds);
            });

        return services;
    }
}
