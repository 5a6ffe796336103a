/*
 * Registers typed HTTP clients whose interface resolves to a concrete service. Each client gets a
 * primary handler that accepts a server certificate only when TLS validation reports no policy
 * errors, and a five-minute handler lifetime. The settings-based overload reads BaseUrl and
 * Timeout from IOptions<TSettings> each time a client is created, then runs the caller's
 * configureClient. The other overload leaves all client setup to configureClient. Both then remove
 * every handler builder filter from the whole service collection, not only for this client.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Http;
using Microsoft.Extensions.Options;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace BravaTia.CloudBrokerAgent.Helpers.Extensions.HttpClientExtension;

public static class HttpClientExtension
{
    public static IServiceCollection AddHttpClient<TServiceInterface, TService, TSettings>(this IServiceCollection services, Action<IHttpClientBuilder> action = null, Action<IServiceProvider, HttpClient> configureClient = null!)
        where TService : class, TServiceInterface
        where TServiceInterface : class
        where TSettings : BaseServiceSettings
    {
        var clientBuilder = services.AddHttpClient<TServiceInterface, TService>((serviceProvider, httpClient) =>
        {
            var conf = serviceProvider.GetRequiredService<IOptions<TSettings>>().Value;

            httpClient.BaseAddress = conf.BaseUrl;

            // Timeout is in seconds, so the default 100 gives 100 seconds; a value of 0 makes the
            // setter throw when the client is created.
            httpClient.Timeout = TimeSpan.FromSeconds(conf.Timeout);

            // Runs after the settings are applied, so it may override BaseAddress or Timeout.
            configureClient?.Invoke(serviceProvider, httpClient);

        }).ConfigurePrimaryHttpMessageHandler(handler => new HttpClientHandler
        {
            ClientCertificateOptions = ClientCertificateOption.Manual,
            ServerCertificateCustomValidationCallback = (HttpRequestMessage httpRequestMessage, X509Certificate2? cert, X509Chain? cetChain, SslPolicyErrors policyErrors) =>
            {
                return policyErrors == SslPolicyErrors.None;
            },
        });

        // Runs before SetHandlerLifetime, so any lifetime this callback sets is replaced by five
        // minutes.
        action?.Invoke(clientBuilder);

        clientBuilder.SetHandlerLifetime(TimeSpan.FromMinutes(5));

        services.RemoveAll<IHttpMessageHandlerBuilderFilter>();

        return services;
    }

    public static IServiceCollection AddHttpClientExtended<TServiceInterface, TService>(this IServiceCollection services, Action<IServiceProvider, HttpClient> configureClient = null!)
        where TService : class, TServiceInterface
        where TServiceInterface : class
    {
        services.AddHttpClient<TServiceInterface, TService>((serviceProvider, httpClient) =>
        {
            configureClient?.Invoke(serviceProvider, httpClient);
        }).ConfigurePrimaryHttpMessageHandler(handler => new HttpClientHandler
        {
            ClientCertificateOptions = ClientCertificateOption.Manual,
            ServerCertificateCustomValidationCallback = (HttpRequestMessage httpRequestMessage, X509Certificate2? cert, X509Chain? cetChain, SslPolicyErrors policyErrors) =>
            {
                return policyErrors == SslPolicyErrors.None;
            },
        }).SetHandlerLifetime(TimeSpan.FromMinutes(5));

        services.RemoveAll<IHttpMessageHandlerBuilderFilter>();

        return services;
    }
}
