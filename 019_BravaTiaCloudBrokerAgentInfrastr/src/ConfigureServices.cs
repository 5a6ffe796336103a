/*
 * Registers the infrastructure services for dependency injection and provides startup steps that
 * run against the built web application. The three persistence services are singletons, so
 * StartLiteDB gets the same instances every other consumer receives and opens each one on its
 * database file. StartLiteDB then takes the agent identifier from a text file, from the main
 * database or from a new GUID, and puts it in the process environment. StartHangFireProcesses
 * schedules three recurring jobs from GeneralSettings cron expressions, and
 * SendConfigurationForReceivers publishes asset events through a worker resolved in its own scope.
 */
using Hangfire;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using BravaTia.CloudBrokerAgent.Infrastructure.Services.CacheService;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Jobs;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;
using BravaTia.CloudBrokerAgent.Application.Common.Models.Settings;
using BravaTia.CloudBrokerAgent.Application.Common.Models.Settings.BrokerHubConnector;
using BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;
using BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Infrastructure.Common.Extensions.HangFireExtension;
using BravaTia.CloudBrokerAgent.Infrastructure.Jobs;
using BravaTia.CloudBrokerAgent.Infrastructure.Persistence;
using BravaTia.CloudBrokerAgent.Infrastructure.Security;
using BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices.AIUsageReportingService;
using BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices.AuthenticationProviderService;
using BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices.BrokerHubConnectorService;
using BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices.ReceiverBufferService;
using BravaTia.CloudBrokerAgent.Plugins.Extensions;

namespace BravaTia.CloudBrokerAgent.Infrastructure;

public static class ConfigureServices
{
    public static void AddInfrastructureServices(this IServiceCollection services, IConfiguration configuration)
    {
        // These must stay singletons. StartLiteDB calls Initialize on the instance it resolves
        // from the root provider, and only a singleton registration makes that the initialized
        // instance other services receive.
        services.AddSingleton<IPersistorService, PersistorService>();
        services.AddSingleton<IPersistorBufferService, PersistorBufferService>();
        services.AddSingleton<IPersistorIntegrationService, PersistorIntegrationService>();
        services.AddScoped<IPluginScanDataInquiryJob, PluginScanDataInquiryJob>();
        services.AddScoped<IReceiverBufferService, ReceiverBufferService>();
        // Binds the "Connector" configuration section to BrokerHubConnectorSettings, so consumers
        // read it through the options pattern.
        services.Configure<BrokerHubConnectorSettings>(configuration.GetSection("Connector"));
        // The factory resolves only a typed logger and passes it to the constructor.
        services.AddSingleton<IChromeProcessesHelper>(sp => new ChromeProcessesHelper(sp.GetRequiredService<Microsoft.Extensions.Logging.ILogger<ChromeProcessesHelper>>()));

        services.AdMemoryCacheProviderService();
        services.AddBrokerHubConnectorService();

        services.AddTransient<IAIUsageReportingService, AIUsageReportingService>();
        services.AddAuthenticationProviderService();
        services.AddHttpRequestService();
    }

    public static IApplicationBuilder AddMiddlewares(this IApplicationBuilder app)
    {
        // Where this middleware sits in the pipeline depends on where the host calls
        // AddMiddlewares relative to its other middleware registrations.
        app.UseMiddleware<RequestInformationMiddleware>();
        return app;
    }

    public static IApplicationBuilder StartLiteDB(this WebApplication app)
    {
        var dataBaseSetting = app.Configuration.GetSection("LiteDBSettings").Get<LiteDBSettings>();
        var PersistorService = app.Services.GetRequiredService<IPersistorService>();
        // All three database files sit in the directory named by CUOLDBROKERAGENTDBDIR. Only the
        // main file name comes from configuration; the buffer and integration file names are
        // fixed.
        var databasePath = Path.Combine(Environment.GetEnvironmentVariable("CUOLDBROKERAGENTDBDIR").ToString(), dataBaseSetting.DatabaseName);
        PersistorService.Initialize(databasePath);

        var PersistorServiceBuffer = app.Services.GetRequiredService<IPersistorBufferService>();
        var databaseBufferFilePath = Path.Combine(Environment.GetEnvironmentVariable("CUOLDBROKERAGENTDBDIR").ToString(), "CloudBrokerAgentBufferDb.dat");
        PersistorServiceBuffer.Initialize(databaseBufferFilePath);

        var PersistorServiceIntegration = app.Services.GetRequiredService<IPersistorIntegrationService>();
        var databaseIntegrationFilePath = Path.Combine(Environment.GetEnvironmentVariable("CUOLDBROKERAGENTDBDIR").ToString(), "CloudBrokerAgentIntegrationDb.dat");
        PersistorServiceIntegration.Initialize(databaseIntegrationFilePath);

        // The identifier file is read from CUOLDBROKERAGENTDIR, a different environment variable
        // from the database directory.
        var environmentVariableFile = Path.Combine(Environment.GetEnvironmentVariable("CUOLDBROKERAGENTDIR").ToString(), "CloudBrokerAgentID.txt");
        if (File.Exists(environmentVariableFile))
        {
            var cloudBrokerAgentId = File.ReadAllText(environmentVariableFile);
            // A file with any text wins and is used as is, without trimming, so a trailing newline
            // becomes part of the identifier.
            if (!string.IsNullOrEmpty(cloudBrokerAgentId))
            {
                Environment.SetEnvironmentVariable("CloudBrokerAgentId", cloudBrokerAgentId);
            }
            else
            {
                // An empty file falls back to the same database lookup used when the file is
                // missing. The first stored record is taken and written back to the file, so the
                // next start reads it directly.
                var cloudBrokerAgentIDs = PersistorService.GetCloudBrokerAgentID();
                if (cloudBrokerAgentIDs != null && cloudBrokerAgentIDs.Any())
                {
                    var cloudBrokerID = cloudBrokerAgentIDs.FirstOrDefault().CloudBrokerID;
                    Environment.SetEnvironmentVariable("CloudBrokerAgentId", cloudBrokerID);
                    File.WriteAllText(environmentVariableFile, cloudBrokerID);
                }
                else
                {
                    // With no stored identifier, a new GUID is saved to both the database and the
                    // file so they agree later. On a first start with no file and an empty
                    // database, a GUID is created here; on the second start it is read from the
                    // file.
                    string envVariable = Guid.NewGuid().ToString();
                    var cloudBrokerAgentID = new CloudBrokerAgentID { CloudBrokerID = envVariable };
                    PersistorService.AddCloudBrokerAgentID(cloudBrokerAgentID);
                    Environment.SetEnvironmentVariable("CloudBrokerAgentId", envVariable);
                    File.WriteAllText(environmentVariableFile, envVariable);
                }
            }
        }
        else
        {
            // A missing file is handled the same way as an empty one: reuse the first database
            // record, otherwise create and store a new GUID.
            var cloudBrokerAgentIDs = PersistorService.GetCloudBrokerAgentID();
            if (cloudBrokerAgentIDs != null && cloudBrokerAgentIDs.Any())
            {
                var cloudBrokerID = cloudBrokerAgentIDs.FirstOrDefault().CloudBrokerID;
                Environment.SetEnvironmentVariable("CloudBrokerAgentId", cloudBrokerID);
                File.WriteAllText(environmentVariableFile, cloudBrokerID);
            }
            else
            {
                string envVariable = Guid.NewGuid().ToString();
                var cloudBrokerAgentID = new CloudBrokerAgentID { CloudBrokerID = envVariable };
                PersistorService.AddCloudBrokerAgentID(cloudBrokerAgentID);
                Environment.SetEnvironmentVariable("CloudBrokerAgentId", envVariable);
                File.WriteAllText(environmentVariableFile, envVariable);
            }
        }
        // The CloudBrokerAgentId variable is set only for the current process and is gone after a
        // restart, so this method has to run on every start.
        return app;
    }

    public static void StartHangFireProcesses(this WebApplication builder)
    {
        // Serves the Hangfire dashboard at /hangfire on this application.
        builder.UseHangfireDashboard("/hangfire");
        var service = builder.Services.GetRequiredService<IRecurringJobManager>();
        var generalSettings = builder.Services.GetRequiredService<IOptions<GeneralSettings>>().Value;
        // Each job reads its cron expression from its own section of GeneralSettings.
        // SynchronizeBufferMessagesJob uses the SendBufferMessagesCommandJob section.
        HangFireExtension.AddOrUpdateJob<CloudBrokerGetCommandJob>(service, generalSettings.GetCommandJob.CronExpression);
        HangFireExtension.AddOrUpdateJob<CloudBrokerProcessCommandJob>(service, generalSettings.ProcessCommandJob.CronExpression);
        HangFireExtension.AddOrUpdateJob<SynchronizeBufferMessagesJob>(service, generalSettings.SendBufferMessagesCommandJob.CronExpression);
    }

    public static async Task SendConfigurationForReceivers(this WebApplication app)
    {
        // This runs outside any request, so a scope is created. The worker and its dependencies
        // are resolved from it and disposed when the method returns.
        using var scope = app.Services.CreateScope();

        // With CancellationToken.None, host shutdown cannot cancel the publication through this
        // call.
        await scope.ServiceProvider.GetRequiredService<IAssetManagementEventsWorker>().PublishAssetEventAsync(CancellationToken.None);
    }
}
