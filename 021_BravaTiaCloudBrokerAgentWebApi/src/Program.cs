/*
 * Builds and starts the web host for the agent. It sets up logging, the working directory and the
 * environment variables that configuration reads, then registers application, infrastructure, MVC,
 * versioning and Swagger services and assembles the middleware pipeline. Order matters: the
 * exception handler is added first so it wraps every later middleware. Start-up work that needs
 * the built app runs before RunAsync, so the server listens only after that work completes.
 */
using Hangfire;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.ResponseCompression;
using BravaTia.CloudBrokerAgent.Application;
using BravaTia.CloudBrokerAgent.Application.Common.Extensions;
using BravaTia.CloudBrokerAgent.Infrastructure;
using BravaTia.CloudBrokerAgent.WebApi.Extensions.AuthExtension;
using BravaTia.CloudBrokerAgent.WebApi.Extensions.CountriesSettingsExtension;
using BravaTia.CloudBrokerAgent.WebApi.Extensions.ErrorHandler;
using BravaTia.CloudBrokerAgent.WebApi.Extensions.KestrelExtension;
using BravaTia.CloudBrokerAgent.WebApi.Extensions.SwaggerExtension;
using Serilog;
using System.Reflection;
using System.Runtime.InteropServices;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.ChromeExtention;
using BravaTia.Infrastructure.Logging;

public class Program
{
    private static async Task Main(string[] args)
    {
        // Set before the builder so that code running during start-up already has a logger.
        Log.Logger = LoggerBuilder.BuildLogger();

        var builder = WebApplication.CreateBuilder(args);

        // Configure as Windows Service when running on Windows
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            builder.Host.UseWindowsService();
            builder.Services.AddWindowsService();
        }

        builder.AddBrokerHubConnectorSettings();

        // Setup working directory environment variables
        Environment.CurrentDirectory = AppContext.BaseDirectory;
        // The current directory was just set to the application folder, so the DB folder and the
        // paths below sit beside the executable rather than wherever the process was started.
        Environment.SetEnvironmentVariable("CUOLDBROKERAGENTDIR", Environment.CurrentDirectory);
        Environment.SetEnvironmentVariable("CUOLDBROKERAGENTDBDIR", Path.Combine(Environment.CurrentDirectory, "DB"));
        if (!Directory.Exists(Path.Combine(Directory.GetCurrentDirectory(), "DB")))
        {
            Directory.CreateDirectory(Path.Combine(Directory.GetCurrentDirectory(), "DB"));
        }

        var chromePath = ChromePathResolver.GetChromeExecutablePath();
        // The double underscore maps to the configuration key Plugins:PuppeteerOptions:ChromePath
        // once environment variables are read again.
        Environment.SetEnvironmentVariable("Plugins__PuppeteerOptions__ChromePath", chromePath);

        // Reads the DB path stored just above, so it must run after that variable is set.
        Environment.SetEnvironmentVariable("CLOUDBROKERAGENTPROTECTED", Path.Combine(Environment.GetEnvironmentVariable("CUOLDBROKERAGENTDBDIR").ToString(), "Data.dat"));
        // Variables set after CreateBuilder reach configuration only through a new source.
        builder.Configuration.AddEnvironmentVariables();

        //Configuring Serilog
        builder.Host.UseSerilog((context, configuration) =>
        {
            configuration.ReadFrom.Configuration(context.Configuration);
        });

        builder.AddBrokerHubConnectorSettings();
        builder.AddCountriesSettings();
        builder.Services.AddSettings(builder.Configuration);
        builder.Services.AddInfrastructureServices(builder.Configuration);
        builder.Services.AddApplicationServices(builder.Configuration);

        builder.Services.AddResponseCompression(options =>
        {
            options.EnableForHttps = true;
            options.Providers.Add<GzipCompressionProvider>();
        });

        builder.Services.AddControllers(options =>
        {
            // Adds the mappings from VerificationCodeExceptionHandler.Handle beside the built-in
            // ValidationException mapping.
            options.AddExceptionsFilters(VerificationCodeExceptionHandler.Handle());

        });
        builder.Services.AddHealthChecks();
        builder.Services.Configure<ApiBehaviorOptions>(options =>
        {
            // Invalid models no longer produce an automatic 400, so they reach actions; if an
            // action throws, the exception filter sees the invalid ModelState.
            options.SuppressModelStateInvalidFilter = true;
        });

        builder.Services.AddEndpointsApiExplorer();
        builder.AddAuthentication();
        builder.AddSwaggerGenExt();

        builder.UseServiceKestrel();
        // All services must be registered before Build, since builder.Services cannot change
        // afterwards.
        var app = builder.Build();
        // First in the pipeline, so exceptions from any later middleware or endpoint are routed to
        // /error.
        app.SetupExceptionsHandler();

        app.UseSerilogRequestLogging();

        app.UseResponseCompression();

        app.UseRouting();

        // Placed between routing and authentication, so preflight requests are answered before
        // authentication runs.
        app.UseCors(x => x
            .AllowAnyOrigin()
            .AllowAnyMethod()
            .AllowAnyHeader());

        app.UseAuthentication();
        app.UseAuthorization();
        app.UseCloudBrokerAuthentication();

        app.UseSwagger();
        app.UseSwaggerUI(x =>
        {
            x.AddVersioningOption("BravaTia.CloudBrokerAgent - Swagger UI", app);
        });

        app.MapHangfireDashboard();

        app.UseHangfireDashboard("/hangfire");


        app.UseHealthChecks("/healthz");
        app.AddMiddlewares();

        app.StartLiteDB();
        app.StartHangFireProcesses();

        var version = Assembly.GetExecutingAssembly().GetName().Version;
        app.Logger.LogInformation("Start BravaTia.CloudBrokerAgent with version: {Version}", version?.ToString());

        var userName = Environment.UserName;
        app.Logger.LogInformation("User Name: {UserName}", userName);
        await app.SendConfigurationForReceivers();
        await app.RunAsync();
    }
}
