/*
 * Fills the dependency container and builds the request pipeline: shared config and logging, a
 * named HTTP client, optional token authentication, SignalR hubs, Redis orchestration, application
 * services, and controllers with FluentValidation, API versioning, Swagger and the static
 * dashboard UI. The pipeline order matters. Dashboard files are served before routing, the on-prem
 * guard runs after routing so it can see the chosen endpoint, and authentication and authorization
 * run before the endpoints execute. When the auth flow is off, most hubs and all controllers get
 * AllowAnonymous metadata.
 */
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using FluentValidation.AspNetCore;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SpaServices.StaticFiles;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Serialization;
using BravaTia.EUS.Filters;
using BravaTia.EUS.Hubs;
using BravaTia.EUS.Middleware;
using BravaTia.EUS.Orchestration;
using BravaTia.EUS.Services;
using BravaTia.EUS.Services.Storage;
using BravaTia.EUS.Services.Validators;
using BravaTia.EUS.Utils;
using BravaTia.PushNotifications.Service;
using BravaTia.Shared;
using BravaTia.Shared.Config;
using BravaTia.Shared.DI;
using BravaTia.Shared.Domain;
using BravaTia.Shared.Logging;

namespace BravaTia.EUS
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        /// <summary>
        /// This method gets called by the runtime. Use this method to add services to the container.
        /// </summary>
        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            // -- Libraries dependencies --

            services.AddSingleton<IConfig, Config>();
            // Singletons are shared by every request. The scoped services below get one instance
            // per request, and the transient ones a new instance each time they are resolved.
            services.AddSingleton<ILogger, Logger>();


            // AddApiAuthentication uses this exact name to create the client that loads the
            // security service settings, so the two strings must match.
            services.AddHttpClient("HttpClientWithUntrustedSSL")
            .ConfigurePrimaryHttpMessageHandler(() =>
            {
                return new HttpClientHandler
                {
                    ClientCertificateOptions = ClientCertificateOption.Manual,
                    ServerCertificateCustomValidationCallback =
                    (httpRequestMessage, cert, cetChain, policyErrors) =>
                    {
                        return true;
                    }
                };
            });

            // api authentication api setup
            services.AddApiAuthentication();

            // -- Hubs --

            services.AddTransient<IAgentsHubMethods, AgentsHubMethods>();

            services.AddTransient<ISocketNotificationsHubMethods, SocketNotificationsHubMethods>();

            services.AddTransient<ILogWindowHubMethods, LogWindowHubMethods>();

            services.AddTransient<IPersonalDashboardAgentActionsHubMethods, PersonalDashboardAgentActionsHubMethods>();

            services.AddRedisOrchestration();


            // --  Internal services  --

            services.AddMemoryCache();

            services.AddSignalR(hubOptions =>
            {
                hubOptions.EnableDetailedErrors = true;
                hubOptions.MaximumReceiveMessageSize = null;
            })
            .AddNewtonsoftJsonProtocol(options =>
            {
                // DefaultContractResolver keeps property names as declared instead of camel-casing
                // them, so hub clients must use the same casing.
                options.PayloadSerializerSettings.ContractResolver = new DefaultContractResolver();
            });

            services.AddSingleton<IEUSInstanceIdentifierProvider, EUSInstanceIdentifierProvider>();

            services.AddTransient<IServerCommunicator, ServerCommunicator>();

            services.AddTransient<ILicenseRepositoryService, LicenseRepositoryService>();

            services.AddTransient<IProjectManager, ProjectManager>();

            services.AddTransient<ILogsManager, LogsManager>();

            services.AddTransient<IArcGisManager, ArcGisManager>();

            services.AddScoped<IUserService, UserService>();

            services.AddScoped<IProcessesService, ProcessesService>();

            services.AddScoped<IHttpManager, HttpManager>();

            services.AddScoped<IConfigService, ConfigService>();

            services.AddScoped<IAuthenticationProvider, AuthenticationProvider>();

            services.AddScoped<IWorkstationsService, WorkstationsService>();

            services.AddScoped<IProductsService, ProductsService>();

            services.AddScoped<IDashboardService, DashboardService>();

            services.AddScoped<IReleaseLicenseRequestsDataService, ReleaseLicenseRequestsDataService>();

            // This repository is a singleton and lives for the whole process, so it must not keep
            // hold of any of the scoped services registered above.
            services.AddSingleton<IProcessesRepository, ProcessesRepository>();

            services.AddHttpContextAccessor();

            services.ConfigurePushNotifications(Configuration);

            // -- Application layer --

            services.AddControllers(options =>
            {
                options.Filters.Add(typeof(CustomValidationFilter));
            })
            .ConfigureApiBehaviorOptions(options =>
            {
                // With the default filter suppressed, ASP.NET Core no longer answers invalid
                // models with its automatic 400. That is left to the filters and actions, such as
                // the CustomValidationFilter added above.
                options.SuppressModelStateInvalidFilter = true;
            })
            .AddNewtonsoftJson()
            .AddFluentValidation(fv => {
                // Every validator in the assembly that contains LicenseUsageRequestValidator is
                // registered, so a new validator in that assembly needs no extra registration.
                fv.RegisterValidatorsFromAssemblyContaining<LicenseUsageRequestValidator>();
            });

            // Requests that carry no API version are treated as 1.0, and responses report the
            // supported versions in their headers.
            services.AddApiVersioning(o =>
            {
                o.DefaultApiVersion = new Asp.Versioning.ApiVersion(1, 0);
                o.ReportApiVersions = true;
                o.AssumeDefaultVersionWhenUnspecified = true;
            });

            // open API definition setup
            services.AddSwagger();

            services.AddSpaStaticFiles(configuration =>
            {
                // UsePersonalDashboardUi serves the dashboard's built files from this folder.
                configuration.RootPath = "wwwroot";
            });
        }

        /// <summary>
        /// The IConfig parameter resolves to the same singleton the services receive.
        /// </summary>
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env, IConfig config)
        {
            app.UseSwagger();

            // This path must match the "v1" document name given to SwaggerDoc in AddSwagger.
            app.UseSwaggerUI(c => c.SwaggerEndpoint("/swagger/v1/swagger.json", "BravaTia End-User Services"));

            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }

            app.UseCors(x => x
                .AllowAnyOrigin()
                .AllowAnyMethod()
                .AllowAnyHeader());

            // Static files are handled before routing, so a matching file is returned without
            // reaching authentication or the endpoints.
            app.UsePersonalDashboardUi();
            app.UseRouting();

            // This must stay between UseRouting and UseEndpoints, because before routing there is
            // no endpoint to inspect.
            app.UseMiddleware<AllowOnPremEndpointsMiddleware>();

            app.UseAuthentication();
            app.UseAuthorization();

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapHub<AgentsHub>("/AgentsHub");
                // The returned builders are kept so that metadata can be attached after mapping.
                var pushNotificationsHub = endpoints.MapHub<SocketNotificationsHub>("/pushNotificationsHub");
                var logWindowHub = endpoints.MapHub<LogWindowHub>("/LogWindowHub");
                var personalDashboardAgentActionsHub = endpoints.MapHub<PersonalDashboardAgentActionsHub>("/PersonalDashboardAgentActionsHub");
                var controllers = endpoints.MapControllers();

                // When the flag is off, AddApiAuthentication registers no scheme, so
                // AllowAnonymous lets these endpoints pass authorization. AgentsHub does not
                // receive it.
                if (!config.EnableAuthFlow)
                {
                    pushNotificationsHub.WithMetadata(new Microsoft.AspNetCore.Authorization.AllowAnonymousAttribute());
                    logWindowHub.WithMetadata(new Microsoft.AspNetCore.Authorization.AllowAnonymousAttribute());
                    personalDashboardAgentActionsHub.WithMetadata(new Microsoft.AspNetCore.Authorization.AllowAnonymousAttribute());
                    controllers.WithMetadata(new Microsoft.AspNetCore.Authorization.AllowAnonymousAttribute());
                }
            });
        }
    }
}
