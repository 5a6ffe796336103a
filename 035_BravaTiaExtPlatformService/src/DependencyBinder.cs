/*
 * Registers the service's workers, messengers, process managers, crypto, web clients and
 * authenticated HTTP clients in the dependency-injection container. Startup calls Bind after
 * registering the writable configuration options, and BindAuthHttpClient depends on that order: it
 * reads the saved AuthConfig from those registrations before adding client-credentials token
 * management. Most workers are scoped, while helpers such as the web client and crypto service are
 * singletons.
 */
using System;
using System.Net.Http;
using IdentityModel.AspNetCore.AccessTokenManagement;
using IdentityModel.Client;
using Microsoft.Extensions.DependencyInjection;
using BravaTia.ExtPlatformService.Common;
using BravaTia.ExtPlatformService.Common.Configuration;
using BravaTia.ExtPlatformService.Common.JalderenApi;
using BravaTia.ExtPlatformService.Models.Configuration;
using BravaTia.ExtPlatformService.Models.Interface;
using BravaTia.ExtPlatformService.ProcessManager;
using BravaTia.ExtPlatformService.Workers;
using BravaTia.ExtPlatformService.Common.Services.OAuth;
using BravaTia.ExtPlatformService.Common.JalderenRestApi;
using BravaTia.ExtPlatformService.Common.WebClient;
using BravaTia.ExtPlatformService.Common.Workers;
using BravaTia.ExtPlatformService.Validators;

namespace BravaTia.ExtPlatformService
{
    public static class DependencyBinder
    {
        /// <summary>
        /// Add all required services to the container
        /// </summary>
        /// <param name="services"></param>
        public static void Bind(IServiceCollection services)
        {
            services.AddSingleton<ServiceNowCredentialsService>();
            services.AddSingleton<WebRequestHelper>();
            services.AddSingleton<BravaTiaServerMessenger>();
            // This concrete singleton is a separate registration from the scoped
            // IScheduledJobsWorker below, so resolving the class and resolving the interface give
            // different instances.
            services.AddSingleton<ScheduledJobsWorker>();
            services.AddScoped<IScheduledJobsWorker, ScheduledJobsWorker>();
            services.AddScoped<IConfigWorker, ConfigWorker>();
            services.AddScoped<IConnectionTestWorker, ConnectionTestWorker>();
            services.AddScoped<ISyncWorker, SyncWorker>();
            services.AddSingleton<ICryptoService, TripleDes>();
            services.AddScoped<IBravaTiaServerMessenger, BravaTiaServerMessenger>();
            services.AddScoped<IProcessManager, WinProcessManager>();
            services.AddScoped<IServiceNowConnectorWorker, ServiceNowConnectorWorker>();
            services.AddScoped<IEtlRequestWorker, LocalEtlRequestWorker>();
            // When a single IProcessManager is resolved, the container uses the last registration,
            // so this platform-based choice takes precedence over the WinProcessManager
            // registration above.
            Utils.ConfigurePlatformRelatedServices(services);
            services.AddScoped<KettleProcessor>();

            services.AddSingleton<IWebClient, SimpleWebClient>();
            services.AddScoped<IServerUrlWorker, ServerUrlWorker>();
            services.AddScoped<JalderenRestApiWorker>();
            
            //JalderenAuth
            services.AddTransient<AuthenticationDelegatingHandler>();
            // Requests on this named client pass through AuthenticationDelegatingHandler. The
            // client factory resolves that handler from the container each time it builds a
            // handler chain, which is why it is registered as transient.
            services.AddHttpClient("MySecuredClient", client =>
                {
                    client.BaseAddress = new Uri("https://baseUrl.com/");
                })
                .AddHttpMessageHandler<AuthenticationDelegatingHandler>();
            
            //ComponentAuthSettings
            services.AddScoped<ComponentAuthSettingsWorker>();
            services.AddScoped<ComponentAuthSettingsValidator>();
            
            services.AddScoped<IJalderenApiWorker, JalderenApiWorker>();
            
            BindAuthHttpClient(services);
            Utils.ConfigurePlatformRelatedServices(services);
        }

        /// <summary>
        /// If there's no valid saved configuration, just skip
        /// Otherwise, populate authConfig as usual
        /// </summary>
        /// <param name="services"></param>
        private static void BindAuthHttpClient(IServiceCollection services)
        {
            // A temporary provider is built from the registrations made so far, so the saved
            // AuthConfig is visible here only if ConfigureWritable<AuthConfig> ran before Bind.
            var serviceProvider = services.BuildServiceProvider();
            var savedConfig = serviceProvider.GetService<IWritableOptions<AuthConfig>>()?.Value;
            
            // With no saved value, neither token management nor the named access-token client is
            // registered.
            if (savedConfig == null)
            {
                return;
            }
            
            services.AddAccessTokenManagement(options =>
            {
                // The key "auth" is what the access-token client registered below refers to, so
                // the two names must match. Address is plain string concatenation with no
                // separator added, so an Authority ending in "/" plus a TokenEndpoint of
                // "connect/token" join directly. Null ClientId, ClientSecret or AuthScope become
                // empty strings.
                options.Client.Clients.Add("auth", new ClientCredentialsTokenRequest
                {
                    Address = savedConfig.Authority + savedConfig.TokenEndpoint,
                    ClientId = savedConfig.ClientId ?? "",
                    ClientSecret = savedConfig.ClientSecret ?? "",
                    Scope = savedConfig.AuthScope ?? ""
                });
            });
            //So that we can use IClientAccessTokenCache within our JalderenApiWorker;
            services.AddClientAccessTokenHttpClient(savedConfig.AuthClientName, "auth", client => { });
        }
    }
}
