/*
 * Holds the extension methods Startup uses to register token authentication, Swagger generation
 * and static serving of the dashboard. Authentication is skipped entirely when the config disables
 * the auth flow. Otherwise bearer validation takes its options from IdentityConfigProvider,
 * together with a scoped delegate that loads the security service settings through the named HTTP
 * client and returns their SecurityUrl.
 */
using IdentityModel.AspNetCore.OAuth2Introspection;
using IdentityModel.Client;
using IdentityServer4.AccessTokenValidation;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BravaTia.EUS.Filters;
using BravaTia.EUS.Services;
using BravaTia.EUS.Utils.Authentication;
using BravaTia.Shared.Config;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Models.Config.Responses;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime;


namespace BravaTia.EUS.Utils
{
    public static class StartupExtensions
    {
        public static void AddApiAuthentication(this IServiceCollection services)
        {
            // A separate Config is read here because the container is still being filled, so the
            // IConfig singleton cannot be resolved yet.
            IConfig config = new Config();
            if (!config.EnableAuthFlow)
            {
                return;
            }

            services.AddAuthentication("Bearer")
                .AddIdentityServerAuthentication();

            // This closed registration takes precedence over the framework's generic options
            // monitor, so the IdentityServer handler gets its authority from
            // IdentityConfigProvider.
            services.AddSingleton<IOptionsMonitor<IdentityServerAuthenticationOptions>, IdentityConfigProvider>();
            // The factory returns a delegate rather than a URL, so the settings are fetched only
            // when IdentityConfigProvider invokes it.
            services.AddScoped<LoadIdentityUrlDelegate>((provider) => () =>
            {
                var logger = provider.GetRequiredService<ILogger>();
                var httpClientFactory = provider.GetRequiredService<IHttpClientFactory>();
                logger.Info(FunctionalPart.Main, "Security and PKCE flow are both enabled, getting Security info for registering identity.");

                var configResponse = httpClientFactory.CreateClient("HttpClientWithUntrustedSSL").LoadSecurityServiceSettings(config).GetAwaiter().GetResult();
                return configResponse.SecurityUrl;
            });
        }

        public static void AddSwagger(this IServiceCollection services)
        {
            // The XML documentation file must exist next to the binaries under this name for
            // IncludeXmlComments to read it.
            string filePath = Path.Combine(System.AppContext.BaseDirectory, "BravaTia.EUS.xml");

            services.AddSwaggerGen(c =>
            {
                c.DocumentFilter<CloudEndpointFilter>();
                c.SwaggerDoc("v1", new Microsoft.OpenApi.Models.OpenApiInfo { Title = "BravaTia End-User Services REST API", Version = "v1" });
                c.IncludeXmlComments(filePath, includeControllerXmlComments: false);
                // This definition and the requirement below make Swagger UI offer an authorize box
                // and send the entered header with each call. The requirement's reference Id must
                // equal the definition name "Bearer".
                c.AddSecurityDefinition("Bearer", new Microsoft.OpenApi.Models.OpenApiSecurityScheme
                {
                    Description = "JWT Authorization header using the Bearer scheme. Enter 'Bearer' [space] and then your token in the text input below.<br />Example: **'Bearer 12345abcdef'**",
                    Name = HeaderNames.Authorization,
                    In = Microsoft.OpenApi.Models.ParameterLocation.Header,
                    Type = Microsoft.OpenApi.Models.SecuritySchemeType.ApiKey,
                    Scheme = "Bearer"
                });
                c.AddSecurityRequirement(new Microsoft.OpenApi.Models.OpenApiSecurityRequirement
                {
                    {
                        new Microsoft.OpenApi.Models.OpenApiSecurityScheme
                        {
                            Reference = new Microsoft.OpenApi.Models.OpenApiReference
                            {
                                Type = Microsoft.OpenApi.Models.ReferenceType.SecurityScheme,
                                Id = "Bearer"
                            },
                            Scheme = "oauth2",
                            Name = "Bearer",
                            In = Microsoft.OpenApi.Models.ParameterLocation.Header,
                        },
                        new List<string>()
                    }
                });
            });
        }

        public static void UsePersonalDashboardUi(this IApplicationBuilder app)
        {
            var provider = new FileExtensionContentTypeProvider();
            // Maps .webmanifest files to the manifest MIME type, so the dashboard's manifest is
            // served with that type.
            provider.Mappings[".webmanifest"] = "application/manifest+json";
            // UseDefaultFiles only rewrites a folder request such as / to a default file like
            // /index.html, so it must come before the static file middleware that serves that
            // file.
            app.UseDefaultFiles();
            app.UseSpaStaticFiles(new StaticFileOptions
            {
                ContentTypeProvider = provider
            });
        }
    }
}
