/*
 * Registers the agent's settings, request pipeline, object mappings, validators, scoped workers
 * and services, and a Hangfire job server with the dependency-injection container. AddSettings
 * binds the plugin and country settings. AddApplicationServices wires MediatR, AutoMapper and
 * FluentValidation, registers workers and settings, and ends by calling the private AddHangfire.
 * AddHangfire reads its settings at registration time, adds a process-wide retry filter and stores
 * jobs in a LiteDB file whose folder comes from an environment variable.
 */
using Hangfire;
using Hangfire.Common;
using Hangfire.LiteDB;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.IO;
using BravaTia.CloudBrokerAgent.Application.Common.Models.Settings;
using BravaTia.CloudBrokerAgent.Application.Common.Models;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.MappingExtension;
using BravaTia.CloudBrokerAgent.Application.Common.Models.Profiles;
using BravaTia.CloudBrokerAgent.Application.Behaviours;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Services;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;
using BravaTia.CloudBrokerAgent.Application.Services;
using BravaTia.CloudBrokerAgent.Application.Validators;
using BravaTia.CloudBrokerAgent.Application.Workers;
using FluentValidation;
using System.Reflection;

namespace BravaTia.CloudBrokerAgent.Application;

public static class ConfigureServices
{
    public static IServiceCollection AddSettings(this IServiceCollection services, IConfiguration configuration)
    {
        // The delegate runs when PluginsSettings is first resolved from options, not during
        // registration.
        services.Configure<PluginsSettings>(options =>
        {
            IConfigurationSection pluginsSection = configuration.GetSection("Plugins");
            // Bind fills every matching property first; the blocks below then replace only the
            // four debugging port lists.
            pluginsSection.Bind(options);

            // Exists is true only when the section has a value or child keys, so a missing
            // Puppeteer section keeps what Bind produced.
            IConfigurationSection? puppeteerSection = pluginsSection.GetSection(nameof(options.PuppeteerOptions));
            if (puppeteerSection.Exists())
            {
                IConfigurationSection? serviceDebugSection = puppeteerSection.GetSection(nameof(options.PuppeteerOptions.ServiceRemoteDebuggingPorts));
                if (serviceDebugSection.Exists())
                {
                    // Get builds a new list from the section, and the assignment replaces whatever
                    // list the property held after Bind; if Get yields null the property becomes
                    // an empty list. For example, ServiceRemoteDebuggingPorts set to 9222 and 9223
                    // gives exactly the list 9222, 9223.
                    options.PuppeteerOptions.ServiceRemoteDebuggingPorts = serviceDebugSection.Get<IList<int>>() ?? [];
                }

                IConfigurationSection? guiDebugSection = puppeteerSection.GetSection(nameof(options.PuppeteerOptions.GUIRemoteDebuggingPorts));
                if (guiDebugSection.Exists())
                {
                    options.PuppeteerOptions.GUIRemoteDebuggingPorts = guiDebugSection.Get<IList<int>>() ?? [];
                }
            }

            // Same handling as the Puppeteer block; nameof on the type member gives the same key
            // text as on the instance.
            IConfigurationSection? playWrightSection = pluginsSection.GetSection(nameof(PluginsSettings.PlaywrightOptions));
            if (playWrightSection.Exists())
            {
                IConfigurationSection? serviceDebugSection = playWrightSection.GetSection(nameof(options.PlaywrightOptions.ServiceRemoteDebuggingPorts));
                if (serviceDebugSection.Exists())
                {
                    options.PlaywrightOptions.ServiceRemoteDebuggingPorts = serviceDebugSection.Get<IList<int>>() ?? [];
                }

                IConfigurationSection? guiDebugSection = playWrightSection.GetSection(nameof(options.PlaywrightOptions.GUIRemoteDebuggingPorts));
                if (guiDebugSection.Exists())
                {
                    options.PlaywrightOptions.GUIRemoteDebuggingPorts = guiDebugSection.Get<IList<int>>() ?? [];
                }
            }
        });

        services.Configure<CountriesSettings>(configuration.GetSection(nameof(CountriesSettings)));

        return services;
    }

    /// <summary>
    /// Registers the request handlers with their logging and validation behaviours, the mappings, the validators,
    /// the workers and services of this part, its options and the Hangfire job store.
    /// </summary>
    public static IServiceCollection AddApplicationServices(this IServiceCollection services, IConfiguration configuration)
    {
        // Mapping profiles and validators are picked up from both this assembly and the plugins'
        // base-model assembly, while request handlers are scanned from this assembly alone.
        Assembly[] assemblies = [typeof(ConfigureServices).Assembly, typeof(PluginsSettings).Assembly];
        services.AddMediatR(cfg =>
        {
            cfg.RegisterServicesFromAssembly(typeof(ConfigureServices).Assembly);
            // MediatR runs open behaviours in the order they are added, so logging wraps
            // validation and also sees requests that validation rejects.
            cfg.AddOpenBehavior(typeof(LoggingPipelineBehaviour<,>));
            cfg.AddOpenBehavior(typeof(ValidationPipelineBehaviour<,>));
        });
        services.AddAutoMapper(cfg =>
        {
            cfg.AddMappingProfileFromAssemblies(assemblies);
            cfg.AddProfile<BrokerHubMappingProfile>();
        });
        services.AddValidatorsFromAssemblies(assemblies);

        services.AddScoped<IAssetManagementEventsWorker, AssetManagementEventsWorker>();
        services.AddScoped<ICommandsWorker, CommandsWorker>();
        services.AddScoped<ICredentialsWorker, CredentialsWorker>();
        services.AddScoped<IPluginLicScannerWorker, PluginLicScannerWorker>();
        services.AddScoped<IPluginLicScannerWithLACWorker, PluginLicScannerWithLACWorker>();
        services.AddScoped<IPluginSyncStatusWorker, PluginSyncStatusWorker>();
        services.AddScoped<IPluginsAllocationExternalWorker, PluginsAllocationExternalWorker>();
        services.AddScoped<IServiceRequestSettings, ServiceRequestSettings>();
        services.AddScoped<IProtectedDataService, ProtectedDataService>();
        services.AddScoped<IMsiValidator, MsiValidator>();

        services.Configure<GeneralSettings>(configuration.GetSection(GeneralSettings.SectionName));
        services.Configure<LocalStorageSettings>(configuration.GetSection(LocalStorageSettings.SectionName));
        services.Configure<SaaSAgentUpdaterSettings>(configuration.GetSection(SaaSAgentUpdaterSettings.SectionName));
        services.Configure<AuthSettings>(configuration.GetSection(AuthSettings.SectionName));

        // This resolves to the private overload below, which takes IConfiguration, not to
        // Hangfire's own AddHangfire.
        services.AddHangfire(configuration);
        return services;
    }

    private static void AddHangfire(this IServiceCollection services, IConfiguration configuration)
    {
        // Read once at registration; if the HangfireSettings section is absent, Get returns null
        // and the next statement throws a NullReferenceException at startup.
        HangfireSettings? hangfireSettings = configuration.GetSection(nameof(HangfireSettings)).Get<HangfireSettings>();
        // GlobalJobFilters is static, so this retry rule applies to every Hangfire job in the
        // process.
        JobFilterCollection? filters = GlobalJobFilters.Filters;
        // With one delay in the array every retry waits the same time, and once the attempts run
        // out the job is deleted instead of kept as failed. For example, RetryAttempts 3 and
        // DelaysInSeconds 60 give up to three retries 60 seconds apart, then deletion.
        filters.Add(new AutomaticRetryAttribute
        {
            Attempts = hangfireSettings!.RetryAttempts,
            OnAttemptsExceeded = AttemptsExceededAction.Delete,
            DelaysInSeconds = [hangfireSettings!.DelaysInSeconds]
        });

        // Throws if CUOLDBROKERAGENTDBDIR is not set; with the folder C:\data and DatabaseName
        // hangfire.db the path is C:\data\hangfire.db.
        string hangfireDB = Path.Combine(Environment.GetEnvironmentVariable("CUOLDBROKERAGENTDBDIR")!.ToString(), hangfireSettings.DatabaseName);
        services.AddHangfire(t => t.UseLiteDbStorage(hangfireDB));
        // One worker means queued jobs on this server run one at a time.
        services.AddHangfireServer(options => options.WorkerCount = 1);
    }
}
