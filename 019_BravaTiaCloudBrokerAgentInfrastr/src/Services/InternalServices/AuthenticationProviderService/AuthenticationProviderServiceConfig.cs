/*
 * Registers AuthenticationProviderService as the typed HTTP client behind
 * IAuthenticationProviderService through the project's AddHttpClient extension, with
 * BaseServiceSettings as its third type argument.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using BravaTia.CloudBrokerAgent.Application.Common.Models.Settings.BrokerHubConnector;
using BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.HttpClientExtension;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices.AuthenticationProviderService;

internal static class AuthenticationProviderServiceConfig
{
    public static IServiceCollection AddAuthenticationProviderService(
        this IServiceCollection services)
    {
        services.AddHttpClient<IAuthenticationProviderService, AuthenticationProviderService, BaseServiceSettings>(
            null,
            (provider, client) =>
            {
                // Settings are resolved from the container each time the client is configured.
                var settings = provider.GetRequiredService<IOptions<BrokerHubConnectorSettings>>().Value;
                // A setting of 30 gives a 30-second timeout, which AuthenticationProviderService
                // copies onto the client it builds for each token request.
                client.Timeout = TimeSpan.FromSeconds(settings.RequestTimeoutSeconds);
            });

        return services;
    }
}
