/*
 * Registers HttpRequestService as the typed HttpClient behind IHttpRequestService, only once per
 * service collection. Its timeout comes from BrokerHubConnectorSettings.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using BravaTia.CloudBrokerAgent.Application.Common.Models.Settings.BrokerHubConnector;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.HttpClientExtension;
using BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices;

internal static class HttpRequestServiceConfig
{
    public static IServiceCollection AddHttpRequestService(this IServiceCollection services)
    {
        // Check if already registered
        if (services.Any(s => s.ServiceType == typeof(IHttpRequestService)))
        {
            // Returning early makes repeated calls harmless and keeps the first registration.
            return services;
        }

        services.AddScoped<IHttpRequestService, HttpRequestService>();

        services.AddHttpClient<IHttpRequestService, HttpRequestService, BaseServiceSettings>(
            action: null,
            configureClient: (provider, client) =>
            {
                var serviceOption = provider.GetRequiredService<IOptions<BrokerHubConnectorSettings>>().Value;
                // HttpClient.Timeout covers the whole request; for example, 30 gives a 30-second
                // limit on every call the service makes.
                client.Timeout = TimeSpan.FromSeconds(serviceOption.RequestTimeoutSeconds);
            });

        return services;
    }
}
