/*
 * Sets up the web host's services and request pipeline. ConfigureServices registers
 * authentication, controllers with enums serialized as strings, and writable options bound to
 * configuration sections before calling DependencyBinder.Bind, which reads those options.
 * Configure fills in the Kestrel URL if needed, serves Swagger, the single-page front end and the
 * API controllers, applies proxy settings and finally starts the scheduled jobs.
 */
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Rewrite;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.OpenApi.Models;
using BravaTia.ExtPlatformService.Common;
using BravaTia.ExtPlatformService.Common.Configuration;
using BravaTia.ExtPlatformService.Helpers;
using BravaTia.ExtPlatformService.Models.Configuration;
using BravaTia.ExtPlatformService.Models.Interface;
using Serilog;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Http.Features;
using BravaTia.Auth;
using System.Text.Json.Serialization;

namespace BravaTia.ExtPlatformService
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        IConfiguration Configuration { get; }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
			// The "Auth" section is read here as AuthSettings for authentication and also bound
			// further down as writable AuthConfig, so both views share one source.
			var authSettings =Configuration.GetSection("Auth").Get<AuthSettings>();
            services.AddJalderenAuthentication(authSettings);

            services.AddCors();
            services.AddControllers().AddJsonOptions(opts =>
            {
                opts.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverter());
            });
            services.AddMemoryCache();
            // ExtPlatformServiceConfig and ServiceNowConfig are both bound to the same "Config"
            // section.
            services.ConfigureWritable<ExtPlatformServiceConfig>(Configuration.GetSection("Config"));
            services.ConfigureWritable<ServiceNowConfig>(Configuration.GetSection("Config"));
            services.ConfigureWritable<KestrelConfig>(Configuration.GetSection("Kestrel"));
            services.ConfigureWritable<AuthConfig>(Configuration.GetSection("Auth"));
            services.ConfigureWritable<ProxySettings>(Configuration.GetSection("ProxySettings"));
            services.ConfigureWritable<AuthConfig>(Configuration.GetSection("Auth"));

            // This must follow the ConfigureWritable calls, because the auth HTTP client setup
            // inside Bind reads the AuthConfig registered above.
            DependencyBinder.Bind(services);
            // Register the Swagger generator, defining 1 or more Swagger documents
            services.AddSwaggerGen(c =>
            {
                c.SwaggerDoc("v1", new OpenApiInfo { Title = "BravaTia.ExtPlatformService", Version = "v1" });
            });
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env, IScheduledJobsWorker worker, IWritableOptions<KestrelConfig> kestrelConfig, IWritableOptions<ExtPlatformServiceConfig> mainConfig, IWritableOptions<ProxySettings> proxySettings, ICryptoService cryptoService)
        {
            if (string.IsNullOrEmpty(kestrelConfig.Value.Endpoints.Http.Url) || 
                kestrelConfig.Value.Endpoints.Http.Url.Contains("localhost", StringComparison.InvariantCultureIgnoreCase))
            {
                kestrelConfig.Update(opt =>
                {
                    var kestrelHelper = new KestrelHelper(Log.Logger);
                    var fqdn = kestrelHelper.GetFullyQualifiedDomainName();
                    opt.Endpoints.Http.Url = $"http://{fqdn}:{mainConfig.Value.DefaultHttpPort}";
                });
            }

            app.UseSwagger();

            app.UseSwaggerUI(c =>
            {
                c.RoutePrefix = "api";
                c.SwaggerEndpoint("/swagger/v1/swagger.json", "BravaTia external platform API V1");
                c.DisplayRequestDuration();
            });

            // UseDefaultFiles only rewrites a directory request such as "/" to "/index.html". It
            // must come before UseStaticFiles, which then serves the file.
            app.UseDefaultFiles(new DefaultFilesOptions
            {
                DefaultFileNames =
                {
                    "index.html"
                }
            });

            app.UseStaticFiles();

            // The pattern matches any non-empty path that does not start with "api" or "/api", so
            // "dashboard" redirects to index.html while "api/jobs" and the root path do not.
            // Static files are served earlier in the pipeline, so existing files are returned
            // before this redirect is reached.
            var options = new RewriteOptions()
            .AddRedirect("^(?!/?api).+$", "index.html");

            app.UseRewriter(options);
            app.UseRouting();
            app.UseAuthentication();
            app.UseAuthorization();
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
            });

            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }

            // The crypto service is passed in alongside the proxy settings so they can be applied.
            Common.Utils.ApplyProxySettings(proxySettings.Value, cryptoService);

            // The scheduled jobs start only after the whole pipeline has been configured.
            worker.RunJobs();
        }
    }
}
