/*
 * Boots the WPF app: it builds the Serilog logger, fixes the working directory and Chrome path in
 * the environment, then builds a generic host that registers services, view models, views,
 * AutoMapper and MediatR, and exposes its container through the static ServiceProvider. The main
 * window is resolved, bound to a factory-made view model and shown at once, after which view-model
 * initialization and a check of a Windows service's logon credentials run together. Startup
 * failures end the app with an error box, while later failures are logged and shown but leave the
 * window open.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using AutoMapper;
using CloudBrokerAgentUI.Core.Configuration;
using CloudBrokerAgentUI.Core.Interfaces;
using CloudBrokerAgentUI.Core.Services;
using CloudBrokerAgentUI.Core.Services.SaaSIntegrationServices;
using CloudBrokerAgentUI.Interfaces;
using CloudBrokerAgentUI.Services;
using CloudBrokerAgentUI.ViewModels;
using CloudBrokerAgentUI.ViewModels.ViewModelsFactories;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using BravaTia.Infrastructure.Logging;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.ChromeExtention;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.MappingExtension;
using BravaTia.CloudBrokerAgent.Plugins.Extensions;
using Serilog;

namespace CloudBrokerAgentUI;

/// <summary>
/// WPF App with host initialization
/// </summary>
public partial class App : Application
{
    /// <summary>
    /// Set once in OnStartup after the host is built and stays null until then, so nothing may
    /// resolve from it earlier.
    /// </summary>
    public static IServiceProvider ServiceProvider { get; private set; } = null!;

    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        // Created before the try block so a failure in any later step can still be logged as
        // fatal; UseSerilog with no arguments in BuildHost picks up this static logger.
        Log.Logger = LoggerBuilder.BuildLogger();

        try
        {
            // Must run before BuildHost, because the host reads the working directory and
            // environment variables while it is built.
            ConfigureEnvironment();
            ServiceProvider = BuildHost().Services;
            await ShowMainWindowAsync();
        }
        catch (Exception ex)
        {
            Log.Fatal(ex, "Application startup failed");
            // Exceptions from environment setup, host building, or creating and showing the main
            // window land here and shut the app down; errors from the later initialization phase
            // are handled inside InitializeApplicationAsync instead.
            MessageBox.Show($"Failed to start application: {ex.Message}", "Startup Error",
                MessageBoxButton.OK, MessageBoxImage.Error);
            Shutdown();
        }
    }

    private static void ConfigureEnvironment()
    {
        // The default host builder uses the current directory as its content root, so pointing it
        // at the executable folder lets appsettings.json resolve there even when the app is
        // launched from elsewhere.
        Environment.CurrentDirectory = AppContext.BaseDirectory;
        Environment.SetEnvironmentVariable("CUOLDBROKERAGENTDIR", Environment.CurrentDirectory);

        var chromePath = ChromePathResolver.GetChromeExecutablePath();
        // The double underscore maps to the configuration key ChromeSettings:ChromePath through
        // the default builder's environment-variable source, so settings bound later see the
        // resolved path.
        Environment.SetEnvironmentVariable("ChromeSettings__ChromePath", chromePath);
    }

    private static IHost BuildHost()
    {
        // The JSON file added here comes after the default sources, so its values override
        // environment variables with the same key; optional means a missing file is not an error.
        return Host.CreateDefaultBuilder()
            .UseSerilog()
            .ConfigureAppConfiguration((context, config) => { config.AddJsonFile("appsettings.json", optional: true, reloadOnChange: true); })
            .ConfigureServices((context, services) =>
            {
                CloudBrokerAgentUI.Configuration.SettingsConfiguration.ConfigureSettings(services, context.Configuration);

                RegisterFactories(services);
                RegisterServices(services);
                RegisterViewModels(services);
                RegisterViews(services);
                // Called last so the MediatR assembly scan sees the assemblies that
                // RegisterServices loaded for AutoMapper.
                RegisterMediatR(services);
            })
            .Build();
    }

    private static void RegisterFactories(IServiceCollection services)
    {
        // Transient, so each resolution yields a new factory; the main window's view model is only
        // built through its factory, never resolved directly.
        services.AddTransient<IAsyncViewModelFactory<SettingsViewModel>, SettingsViewModelFactory>();
        services.AddTransient<IAsyncViewModelFactory<MainWindowViewModel>, MainWindowViewModelFactory>();
        services.AddTransient<IAsyncViewModelFactory<MonitoredServicesViewModel>, MonitoredServicesViewModelFactory>();
    }

    /// <summary>
    /// Almost all services are singletons shared for the app's lifetime; the Windows service
    /// credential service is scoped and is resolved through an explicit scope in
    /// CheckUserCredentialsAsync.
    /// </summary>
    private static void RegisterServices(IServiceCollection services)
    {
        // UI Services
        services.AddSingleton<IWindowProvider, WpfWindowProvider>();
        services.AddSingleton<IMessageBoxService, WpfMessageBoxService>();

        // Chrome Service
        services.AddSingleton<IChromeService, ChromeService>();

        // API Service
        services.AddSingleton<IApiService, ApiService>();

        // Synchronize Service
        services.AddSingleton<ISynchronizeService, SynchronizeService>();

        // Receiver Service
        services.AddSingleton<IReceiverService, ReceiverService>();

        // Delete Service
        services.AddSingleton<IDeleteService, DeleteService>();

        // Add GenericPluginsService registration
        services.AddSingleton<IGenericPluginsService, GenericPluginsService>();

        // Add CredentialService registration
        services.AddSingleton<ICredentialService, CredentialService>();

        // Add AddCredentialService registration
        services.AddSingleton<IAddCredentialService, AddCredentialService>();

        // Add TroubleshootService registration
        services.AddSingleton<ITroubleshootService, TroubleshootService>();

        // SaaS Integration Service (UI-only)
        services.AddSingleton<Core.Services.SaaSIntegrationServices.IIntegrationService, Core.Services.SaaSIntegrationServices.IntegrationService>();

        // Playwright Prerequisite Service (handles browser + driver installation)
        services.AddSingleton<IPlaywrightPrerequisiteService, PlaywrightPrerequisiteService>();

        // SaaS listed tenants service for displaying currently integrated tenants
        services.AddSingleton<IListedTenantsService, ListedTenantsService>();

        // Credential Status Polling Service - monitors credential status changes
        services.AddSingleton<ICredentialStatusPollingService, CredentialStatusPollingService>();

        // Chrome Processes Helper - manages Chrome process information and keep-alive
        services.AddSingleton<IChromeProcessesHelper>(sp =>
             new ChromeProcessesHelper(
                       sp.GetRequiredService<Microsoft.Extensions.Logging.ILogger<ChromeProcessesHelper>>()));

        // Windows Service Credential Service
        services.AddScoped<IWindowsServiceCredentialService, WindowsServiceCredentialService>(); 

        // Configure AutoMapper
        var assemblies = Assembly.GetExecutingAssembly().GetReferencedAssemblies()
            .Select(Assembly.Load).Concat(new[] { Assembly.GetExecutingAssembly() }).ToArray();

        // Profiles are gathered from every assembly the executable references plus the executable
        // itself; Assembly.Load throws if a referenced assembly cannot be found, which surfaces as
        // a startup failure in OnStartup.
        services.AddAutoMapper(options => { options.AddMappingProfileFromAssemblies(assemblies); });
    }

    private static void RegisterViewModels(IServiceCollection services)
    {
        // Singletons, so every view that resolves one of these view models shares the same
        // instance and its state.
        services.AddSingleton<MonitoredServicesViewModel>();
        services.AddSingleton<ServiceViewModel>();
        services.AddSingleton<IntegrationViewModel>();
    }

    private static void RegisterViews(IServiceCollection services)
    {
        services.AddSingleton<MainWindow>();
        services.AddSingleton<Views.SettingsView>();
        services.AddSingleton<Views.MonitoredServicesView>();
    }

    private static void RegisterMediatR(IServiceCollection services)
    {
        // Adds whatever AddCoreMediatR registers, then scans only the assemblies loaded into the
        // app domain at this moment for handlers.
        Core.Configuration.Configuration.AddCoreMediatR(services).AddMediatR(cfg => { cfg.RegisterServicesFromAssemblies(AppDomain.CurrentDomain.GetAssemblies()); });
    }

    private async Task ShowMainWindowAsync()
    {
        // DataContext is assigned before Show so bindings have the view model on first render, and
        // the window appears before the slower initialization runs.
        var mainWindow = ServiceProvider.GetRequiredService<MainWindow>();

        // Create the MainWindowViewModel without blocking operations
        var viewModelFactory = ServiceProvider.GetRequiredService<IAsyncViewModelFactory<MainWindowViewModel>>();
        var viewModel = await viewModelFactory.CreateAsync(); // This just creates the VM, no blocking

        mainWindow.DataContext = viewModel;
        mainWindow.Show(); // Show immediately

        // Continue initialization asynchronously without blocking UI
        await InitializeApplicationAsync(viewModelFactory, viewModel);
    }

    private async Task InitializeApplicationAsync(IAsyncViewModelFactory<MainWindowViewModel> factory, MainWindowViewModel viewModel)
    {
        try
        {
            // Run initialization and credential check in parallel
            var initializationTask = factory.InitializeAsync(viewModel);
            // Both tasks start before either is awaited, so they overlap.
            // CheckUserCredentialsAsync catches its own errors, so a failure reaching the catch
            // below comes from the factory's InitializeAsync; the window stays open afterwards.
            var credentialCheckTask = CheckUserCredentialsAsync();

            await Task.WhenAll(initializationTask, credentialCheckTask);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Error during async initialization");

            // Show error to user
            Dispatcher.Invoke(() => { MessageBox.Show($"Error during initialization: {ex.Message}", "Initialization Error", MessageBoxButton.OK, MessageBoxImage.Error); });
        }
    }

    private async Task CheckUserCredentialsAsync()
    {
        try
        {
            // Create a scope to resolve scoped services
            using var scope = ServiceProvider.CreateScope();
            // The credential service is scoped, so it comes from a scope disposed when this method
            // returns, after any warning has been shown.
            var windowsServiceCredentialService = scope.ServiceProvider.GetRequiredService<IWindowsServiceCredentialService>();
            var messageBoxService = scope.ServiceProvider.GetRequiredService<IMessageBoxService>();

            // Check the service credentials
            var result = await windowsServiceCredentialService.CheckServiceCredentialsAsync("BravaTiaSaaSAgentService");

            // Handle the results
            if (!result.IsValid && !string.IsNullOrEmpty(result.WarningMessage))
            {
                // Shown only when the check reports invalid and supplies a message; an invalid
                // result with an empty message shows nothing. Dispatcher.Invoke waits for the box
                // on the UI thread.
                Dispatcher.Invoke(() => ShowCredentialWarning(messageBoxService, result.WarningMessage));
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Error checking user credentials");
        }
    }

    // <remarks>
    // Shows a warning message box to the user if their credentials meet any of the condition
    // based on state of windows service credential check
    // </remarks>
    private static void ShowCredentialWarning(IMessageBoxService messageBoxService, string warningMessage)
    {
        // The service's own warning text comes first, followed by fixed instructions for changing
        // the service's logon account.
        var message = $"{warningMessage}\r\n\r\n" +
                     $"To fix this, open the Windows Services manager, locate the BravaTia SaaS Agent service,\r\n" +
                     $"open its properties, navigate to the Log On tab, and enter the appropriate user credentials under which the service should run.\r\n" +
                     $"After updating the credentials, please restart the service to apply the changes.";

        // Use auto-closing message box (8 seconds) with warning icon, always on top
        messageBoxService.Show(
            message,
            timeoutMs: 8000,
            title: "User Credentials Warning",
            buttons: MessageBoxButton.OK,
            icon: Views.CustomMessageBox.MessageBoxIcon.Warning,
            topmost: true);
    }

    protected override void OnExit(ExitEventArgs e)
    {
        // Flushes and disposes the static logger so buffered events are written before the process
        // ends.
        Log.CloseAndFlush();
        base.OnExit(e);
    }

}
