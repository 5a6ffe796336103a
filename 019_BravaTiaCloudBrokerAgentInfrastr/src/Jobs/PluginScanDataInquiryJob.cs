/*
 * Runs per-credential Hangfire jobs that collect license data from a plugin's server and send it
 * to the broker hub. AddJobAsync registers a recurring job, keyed by credential and tenant, that
 * calls ReportDataInquiryAsync. TriggerJobAsync, ScheduleOneTimeJobAsync and DeleteJobAsync start,
 * defer or remove that job through the same key. ReportDataInquiryAsync first backs off while the
 * configured debugging ports are held with the shared user-data directory. It then loads the
 * credential, picks a message builder by whether LAC, usage reports and custom analysis data
 * apply, and sends composite, alert, LAC, usage and AI usage messages. Each builder reads
 * protected credentials when the store is protected, appends the CloudBrokerAgentId environment
 * value to host names, and updates sync status through _pluginSyncStatusWorker;
 * ImportWhiteListDataAsync fills the listed-tenants record whose whitelist later narrows the
 * custom analysis calls.
 */
namespace BravaTia.CloudBrokerAgent.Infrastructure.Jobs;

using System.Net;
using System.Net.NetworkInformation;
using System.Text.Json;
using Application.Common.Exceptions;
using Application.Common.Interfaces.Jobs;
using Application.Common.Interfaces.Workers;
using Application.Common.Models;
using Application.Common.Services.InternalServices;
using Application.ConfigRequests.Commands.LocalJsonStorage;
using Application.ConfigRequests.Commands.SaaSAgentUpdater;
using Application.ConfigRequests.Queries;
using Application.CredentialsRequests.Commands.UpdateCredentialRequestTimeCommand;
using Application.CredentialsRequests.Commands.UpdateListedTenantsDataByCredentialId;
using Application.CredentialsRequests.Models;
using Application.CredentialsRequests.Queries;
using Common.Extensions.HangFireExtension;
using Plugins.BaseModels.Enums;
using Plugins.BaseModels.Interfaces;
using Plugins.BaseModels.Models;
using Plugins.BaseModels.Settings;
using BrokerClient.Models;
using BrokerClient.Models.Alert;
using BrokerClient.Models.BrokerUsageReport;
using BrokerClient.Models.CloudBrokerAgent.BrokerComposite;
using BrokerClient.Models.Enums;
using Domain.Entities;
using Domain.ValueObjects;
using FluentValidation;
using FluentValidation.Results;
using Helpers.Attributes;
using Helpers.Exceptions;
using Helpers.Extensions;
using Helpers.Utils;
using Hangfire;
using Hangfire.Server;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using AutoMapper;
using Helpers.Extensions.JobExtension;
using MediatR;
using Application.Common.Interfaces.Repositories;
using Plugins.Extensions;
using LACMessage = BravaTia.BrokerClient.Models.LAC.LACMessage;
using LacServer = BravaTia.BrokerClient.Models.LAC.Server;

public class PluginScanDataInquiryJob : IPluginScanDataInquiryJob
{
    private readonly ILogger<PluginScanDataInquiryJob> _logger;
    private readonly IRecurringJobManager _recurringJobManager;
    private readonly IServiceProvider _serviceProvider;
    private readonly IValidator<Server> _serverValidator;
    private readonly IMapper _mapper;
    private readonly IMediator _mediator;
    private readonly IPluginSyncStatusWorker _pluginSyncStatusWorker;
    private readonly IBrokerHubConnectorService _brokerHubConnectorService;
    private readonly IAIUsageReportingService _aiUsageReportingService;
    /// <summary>
    /// PuppeteerOptions from here drive the retry delay, the debugging-port lists, the user-data
    /// directory, compression of every outgoing message, and whether alerts are sent at all. The
    /// value is captured once in the constructor from IOptions.Value.
    /// </summary>
    private readonly PluginsSettings _pluginsSettings;
    /// <summary>
    /// Reads and adds listed-tenants records directly and synchronously. Updates to an existing
    /// record go through the mediator command instead, so both paths touch the same record.
    /// </summary>
    private IPersistorService _persistorService;
    /// <summary>
    /// Reports whether a browser process is using any of a given set of debugging ports together
    /// with a given user-data directory. It also returns the port it found occupied.
    /// </summary>
    private IChromeProcessesHelper _chromeProcessesHelper;
    /// <summary>
    /// Status text recorded when a custom analysis run succeeds. The usage-report step may also
    /// write it again after a successful run.
    /// </summary>
    private const string SyncCompletedMessage = "Sync completed successfully.";
    /// <summary>
    /// Status text stored for the credential when ReportDataInquiryAsync catches
    /// ProtectedDataSupportedException, in place of the exception's own message.
    /// </summary>
    private const string ProtectedDataErrorMessage = "It seems that the service log on credentials have been changed.";
    /// <summary>
    /// Passed where a server status is expected, so the sync status worker records a failure no
    /// matter what status the server reported.
    /// </summary>
    private const string ServerStatusError = "error";


    public PluginScanDataInquiryJob(
        ILogger<PluginScanDataInquiryJob> logger,
        IRecurringJobManager recurringJobManager,
        IServiceProvider serviceProvider,
        IValidator<Server> serverValidator,
        IMapper mapper,
        IMediator mediator,
        IBrokerHubConnectorService brokerHubConnectorService,
        IAIUsageReportingService aiUsageReportingService,
        IPluginSyncStatusWorker pluginSyncStatusWorker,
        IOptions<PluginsSettings> pluginsSettings,
        IPersistorService persistorService,
        IChromeProcessesHelper chromeProcessesHelper)
    {
        _persistorService = persistorService;
        _chromeProcessesHelper = chromeProcessesHelper;
        _logger = logger;
        _recurringJobManager = recurringJobManager;
        _serviceProvider = serviceProvider;
        _serverValidator = serverValidator;
        _mapper = mapper;
        _mediator = mediator;
        _pluginSyncStatusWorker = pluginSyncStatusWorker;
        _brokerHubConnectorService = brokerHubConnectorService;
        _aiUsageReportingService = aiUsageReportingService;
        // IOptions.Value is read a single time here, so every run of this job instance uses the
        // same settings object.
        _pluginsSettings = pluginsSettings.Value;
    }


    /// <summary>
    /// Adds a new job to the recurring job manager.
    /// </summary>
    /// <param name="credentialId">The ID of the credential.</param>
    /// <param name="sampleRateOptions">The sample rate option for the job.</param>
    /// <param name="tenantId">The ID of the tenant.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public Task AddJobAsync(int credentialId, SampleRateOptions sampleRateOptions, string tenantId, CancellationToken cancellationToken)
    {
        // The same generator is used in TriggerJobAsync, GetJobInfo and DeleteJobAsync, so those
        // calls reach this recurring job only when they pass the same credential and tenant pair.
        var jobId = JobDetails.GenerateJobIdByCredential(credentialId, tenantId);
        // The sample rate choice becomes the cron schedule; the builders later turn the same
        // SampleRateOptions into a read interval in seconds through JobDetails.GetIntervalSecond.
        var cronExpression = JobDetails.GetCronExpression(sampleRateOptions);

        // AddOrUpdate replaces any recurring job with this id, so a second call with a new sample
        // rate changes the schedule instead of adding a duplicate. The null PerformContext is
        // supplied by Hangfire when the job runs, and tenantId arrives in ReportDataInquiryAsync
        // as customerName.
        _recurringJobManager.AddOrUpdate(jobId, () => ReportDataInquiryAsync(credentialId, tenantId, null), cronExpression);
        // Queues one run right away so data is collected without waiting for the first cron
        // occurrence.
        _recurringJobManager.Trigger(jobId);
        _logger.LogInformation("Added new job '{Name}' of credential '{CredentialId}'.", GetType().Name, credentialId);

        return Task.CompletedTask;
    }

    public Task TriggerJobAsync(int credentialId, string tenantId, CancellationToken cancellationToken)
    {
        // The credential's status is reset to unknown with an initiation note before the run is
        // queued. The job's own status updates then replace this note when it reaches the
        // builders.
        _pluginSyncStatusWorker.SetUnknownStatusAsync(credentialId, "Synchronization process initiated for the credential.", cancellationToken);
        // Built the same way as in AddJobAsync, so this triggers the recurring job registered for
        // this credential and tenant.
        var jobId = JobDetails.GenerateJobIdByCredential(credentialId,tenantId);
        _recurringJobManager.Trigger(jobId);
        return Task.CompletedTask;
    }
    
    /// <summary>
    /// Returns the whitelisted context ids to pass to the plugin's custom analysis calls, or null
    /// when no record exists. Null is also returned when WhiteListedTenantData is empty. Emptiness
    /// is judged on WhiteListedTenantData while the list returned is WhiteListedTenantContextId.
    /// For example, a record with an empty WhiteListedTenantData yields null even if
    /// WhiteListedTenantContextId has entries.
    /// </summary>
    private List<string>? GetWhiteListData(int credentialId)
    {
        var listedTenantsData = _persistorService.GetListedTenantsDataByCredentialId(credentialId);
        if (listedTenantsData != null)
        {
            if (!listedTenantsData.WhiteListedTenantData.Any())
            {
                return null;
            }
            return listedTenantsData.WhiteListedTenantContextId;
        }

        return null;
    }

    /// <summary>
    /// Retrieves the job information for the specified credential ID.
    /// </summary>
    /// <param name="credentialId">The ID of the credential.</param>
    /// <returns>The job information.</returns>
    public JobInfoDto? GetJobInfo(int credentialId, string tenantId) =>
        HangFireExtension.GetJobInfo(JobDetails.GenerateJobIdByCredential(credentialId, tenantId));

    /// <summary>
    /// Deletes the job for the specified credential ID.
    /// </summary>
    /// <param name="credentialId">The ID of the credential.</param>
    public Task DeleteJobAsync(int credentialId, string tenantId)
    {
        var jobId = JobDetails.GenerateJobIdByCredential(credentialId, tenantId);
        // RemoveIfExists does nothing when no job has this id. One-off runs queued by
        // ScheduleOneTimeJobAsync are separate background jobs and are not removed by this call.
        _recurringJobManager.RemoveIfExists(jobId);
        _logger.LogInformation("Delete job '{Name}' of credential '{CredentialId}'.", GetType().Name, credentialId);
        return Task.CompletedTask;
    }

    public bool IsPortInUse(int port)
    {
        try
        {
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            TcpConnectionInformation[] tcpConnections = ipGlobalProperties.GetActiveTcpConnections();
            IPEndPoint[] tcpListeners = ipGlobalProperties.GetActiveTcpListeners();

            return tcpConnections.Any(t => t.LocalEndPoint.Port == port) ||
                   tcpListeners.Any(l => l.Port == port);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error checking port usage");
            // A failure to query the network tables is logged and reported as the port being free,
            // so callers cannot tell an error from an unused port.
            return false;
        }
    }
    /// <summary>
    /// Executes the report data inquiry for the specified credential ID.
    /// </summary>
    /// <param name="credentialId">The ID of the credential.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    /// <exception cref="ProtectedDataSupportedException">Thrown when a protected data supported exception occurs.</exception>
    /// <exception cref="Exception">Thrown when any other exception occurs.</exception>
    [DisableConcurrentExecution(timeoutInSeconds: 120)]
    public async Task ReportDataInquiryAsync(int credentialId, string customerName, PerformContext? context)
    {
        // Declared outside the try so the general catch can log whatever composite message was
        // built before a failure. The usage message stays null unless a usage-report builder ran.
        BrokerUsageReportMessage? usageReportMessage = null;
        CloudBrokerAgentCompositeMessage? brokerComposite = null;
        // Reassigned on each path: by a builder's returned placeholder or failure alert, by the
        // port-conflict alerts, or by the catch blocks.
        CloudBrokerAgentAlertMessage<SAASAgentAlert>? alertmessage;
        // Every log entry written inside this scope carries the tenant name. The value passed as
        // customerName is the tenantId given to AddJobAsync or to the scheduling methods.
        using (TenantUtils.LogTenant(_logger, customerName))
        {
            try
            {
                _logger.LogInformation("Checking if GUIRemoteDebuggingPorts are already in use");
             
                // The GUI debugging ports are checked first. If a browser process holds any of
                // them with the same user-data directory, this run must not start its own browser
                // session on that directory.
                var chromeUsageResult = _chromeProcessesHelper.IsChromeUsingAnyPortWithDirectory(
                    _pluginsSettings.PuppeteerOptions.GUIRemoteDebuggingPorts,
                    _pluginsSettings.PuppeteerOptions.UserDataDirectory);

                // On a conflict the run is deferred rather than failed. A one-off retry is queued
                // ConcurrentAccessDelay minutes ahead; with a delay of 5, ReportDataInquiryAsync
                // runs again five minutes later. The method then returns normally, so Hangfire
                // records success and the recurring schedule is untouched.
                if (chromeUsageResult.IsUsing)
                {
                    _logger.LogWarning(
                        "Chrome user data directory is already in use by the user session on Port {Port}.",chromeUsageResult.OccupiedPort);
                    
                    // Schedule a job to run after the delay to try again

                    await ScheduleOneTimeJobAsync(
                        credentialId,
                        customerName,
                        TimeSpan.FromMinutes(_pluginsSettings.PuppeteerOptions.ConcurrentAccessDelay));
                
                    // The alert goes out only when alerting is enabled. Built through
                    // GetAgentAlertMessage, it names the occupied port in its message.
                    if (_pluginsSettings.PuppeteerOptions.IsAlertApplicable)
                    {
                        alertmessage = GetAgentAlertMessage($"Chrome user data directory is already in use by the user session on Port {chromeUsageResult.OccupiedPort}",
                            credentialId, "Generic");
                        await _brokerHubConnectorService.SendAlertRequestAsync(alertmessage, _pluginsSettings.PuppeteerOptions.Compress);
                    }

                
                    // Returning here skips loading the credential, every status update and the
                    // request-time update.
                    return;
                }
                
                
                _logger.LogInformation("Checking if Backend ports are already in use");
                // The same check on the backend's own debugging ports, with the same directory.
                var backendPortsUsageResult = _chromeProcessesHelper.IsChromeUsingAnyPortWithDirectory(
                    _pluginsSettings.PuppeteerOptions.ServiceRemoteDebuggingPorts,
                    _pluginsSettings.PuppeteerOptions.UserDataDirectory);

                // Handled exactly like the GUI-port conflict: a delayed retry, an optional alert,
                // then a normal return. Only the wording of the log and alert message differs.
                if (backendPortsUsageResult.IsUsing)
                {
                    _logger.LogWarning(
                        "Chrome user data directory is already in use by the backend session on Port {Port}.",backendPortsUsageResult.OccupiedPort);
                    
                    // Schedule a job to run after the delay to try again

                    await ScheduleOneTimeJobAsync(
                        credentialId,
                        customerName,
                        TimeSpan.FromMinutes(_pluginsSettings.PuppeteerOptions.ConcurrentAccessDelay));
                
                    if (_pluginsSettings.PuppeteerOptions.IsAlertApplicable)
                    {
                        alertmessage = GetAgentAlertMessage($"Chrome user data directory is already in use by the backend session on Port {backendPortsUsageResult.OccupiedPort}",
                            credentialId, "Generic");
                        await _brokerHubConnectorService.SendAlertRequestAsync(alertmessage, _pluginsSettings.PuppeteerOptions.Compress);
                    }

                
                    return;
                }
                
                // The job must run through Hangfire, which supplies the PerformContext read here
                // and by the builders' cancellation token. A direct call with a null context fails
                // at this line.
                _logger.LogInformation("The job {Id} has started for credential id {CredentialId}, customer {TenantId}",context.BackgroundJob.Id,credentialId,customerName);

                // A missing credential throws NotFoundException. The general catch below logs it,
                // sends a generic alert when enabled, and rethrows it so Hangfire records the run
                // as failed.
                var credential = await _mediator.Send(new GetCredentialByIdConvertedQuery(credentialId,customerName))
                                 ?? throw new NotFoundException($"No Data found for the credential id '{credentialId}' and customer/tenant/account '{customerName}' for the Job Id {context.BackgroundJob.Id}, where this Job is mapped with that credential.");
                
                // Logs the account the job runs under. Browser sessions and protected data depend
                // on that account, as ProtectedDataErrorMessage suggests.
                var userName = Environment.UserName;
                _logger.LogInformation("User Name: {UserName}", userName);
                _logger.LogInformation("Report Data Inquiry for job of credential start '{CredentialId}'.", credentialId);

                // For listed-tenant plugin types without a stored record, this queues the
                // whitelist import PublishDelay seconds ahead. The run does not wait for that
                // import, so the first scan passes a null whitelist to the plugin.
                if (GetSpecificConfigurationTypes.IsSpecificConfigurationAvailable(credential.PluginType))
                {
                    await ImportSpecificConfigurationFirstTime(credential.CredentialId, customerName, credential.PluginType,
                        TimeSpan.FromSeconds(_pluginsSettings.PuppeteerOptions.PublishDelay));
                }
                
                    
                var plugin = credential.Plugin;
                // The plugin's debug flag is refreshed from configuration on every run, before any
                // builder touches the plugin.
                plugin.EnableDebug = await _mediator.Send(new GetChromeDebug());

                // The LAC path needs both a LAC-capable plugin type and LAC enabled on the
                // credential. If either is missing, the run takes the plain path below even when
                // the plugin can produce LAC data.
                if (credential.PluginType.IsLACAvailable()&& credential.LACEnabled)
                {
                    LACMessage.CloudBrokerAgentLACMessage lacMessage;
                    // A usage report is built on the LAC path only when the plugin also supplies
                    // custom analysis data. A usage-capable type without custom analysis data
                    // falls to the scanner-worker builder below and sends no usage report.
                    if (credential.PluginType.IsUsageReportAvailable() && credential.Plugin.IsCustomAnalysisDataAsync() )
                    {
                        (brokerComposite,lacMessage,usageReportMessage,alertmessage)= await GetBrokerCompositeMessageFromCustomAnalysisDataWithUsageReportAsync(credential, context.CancellationToken.ShutdownToken);    
                    }
                    else
                    {
                        (brokerComposite,lacMessage,alertmessage) = credential.Plugin.IsCustomAnalysisDataAsync() 
                            ? await GetBrokerCompositeMessageFromCustomAnalysisDataWithLACAsync(credential, context.CancellationToken.ShutdownToken) 
                            : await GetBrokerCompositeMessageWithLACAsync(credential, context.CancellationToken.ShutdownToken);    
                    }

                    // The license output is written to local storage before it is sent, so the
                    // local copy exists even if sending throws.
                    if (credential.LocalStorageEnabled)
                    {
                        await _mediator.Send(new AddJsonFileToLocalStorageCommand(credential.PluginType.ToString(), brokerComposite.LicenseOutput.GetDataAsJson()));    
                    }
                    
                    // The composite is sent whatever its ExecutionStatus, so the hub also receives
                    // failed runs along with their StatusDescription.
                    await _brokerHubConnectorService.SendCompositeRequestAsync(brokerComposite, _pluginsSettings.PuppeteerOptions.Compress);

                    // An alert is sent only when alerting is on and the composite carries no
                    // usable data: Data is null, its format is Null or Unknown, or the run Failed.
                    // For example, a failed custom analysis clears Data and fills Alert.Message,
                    // so that alert goes out. The placeholder alert a builder returns on success
                    // sets no Message, which is what the message check below is meant to catch.
                    if (brokerComposite != null && alertmessage != null)
                    {
                        if (_pluginsSettings.PuppeteerOptions.IsAlertApplicable)
                        {
                            if (brokerComposite.LicenseOutput != null)
                            {
                                if (brokerComposite.LicenseOutput.Data == null || brokerComposite.LicenseOutput.GetDataFormat() == DataFormat.Null || brokerComposite.LicenseOutput.GetDataFormat() == DataFormat.Unknown || brokerComposite.ExecutionStatus.Value == BrokerExecutionStatus.Failed)
                                {
                                    if (!string.IsNullOrEmpty(alertmessage.Alert.Message))
                                    {
                                        alertmessage.AlertActionType = nameof(SAASAgentAlert);
                                        await _brokerHubConnectorService.SendAlertRequestAsync(alertmessage, _pluginsSettings.PuppeteerOptions.Compress);
                                    }
                                }    
                            }    
                        }
                    }
                    
                    // GetLACMessage returns an envelope with an empty Messages list when the
                    // plugin supplied no LAC data, so nothing is sent in that case.
                    if (lacMessage.Messages.Count > 0)
                    {
                        await _brokerHubConnectorService.SendLACRequestAsync(lacMessage, _pluginsSettings.PuppeteerOptions.Compress);    
                    }

                    // The usage report is sent only when it exists and has data in a known format.
                    // It is stored locally first when local storage is enabled.
                    if (usageReportMessage != null && usageReportMessage.Data != null &&  usageReportMessage.GetDataFormat() != DataFormat.Null && usageReportMessage.GetDataFormat() != DataFormat.Unknown)
                    {
                        if (credential.LocalStorageEnabled)
                        {
                            await _mediator.Send(new AddJsonFileToLocalStorageForUsageCommand(credential.PluginType.ToString(), usageReportMessage.GetDataAsJson()));
                        }
                        await _brokerHubConnectorService.SendUsageReportRequestAsync(usageReportMessage, _pluginsSettings.PuppeteerOptions.Compress);    
                    }
                    
                    
                }
                else
                {
                    // Unlike the LAC path, every usage-capable type goes through the custom
                    // analysis usage builder here, whether or not IsCustomAnalysisDataAsync is
                    // true for its plugin.
                    if (credential.PluginType.IsUsageReportAvailable())
                    {
                        (brokerComposite,usageReportMessage,alertmessage) = await GetBrokerCompositeMessageWithUsageReportFromCustomAnalysisDataAsync(credential, context.CancellationToken.ShutdownToken);    
                    }
                    else
                    {
                        (brokerComposite,alertmessage) = credential.Plugin.IsCustomAnalysisDataAsync() ? await GetBrokerCompositeMessageFromCustomAnalysisDataAsync(credential, context.CancellationToken.ShutdownToken) : await GetBrokerCompositeMessageAsync(credential, context.CancellationToken.ShutdownToken);    
                    }

                    // This branch stores, sends and gates alerts and usage reports with the same
                    // conditions as the LAC branch above, just without the LAC message.
                    if (credential.LocalStorageEnabled)
                    {
                        await _mediator.Send(new AddJsonFileToLocalStorageCommand(credential.PluginType.ToString(), brokerComposite.LicenseOutput.GetDataAsJson()));    
                    }
                    
                    await _brokerHubConnectorService.SendCompositeRequestAsync(brokerComposite, _pluginsSettings.PuppeteerOptions.Compress);

                    // Same alert conditions as on the LAC path. They use the composite's data,
                    // format and execution status together with a non-empty alert message.
                    if (brokerComposite != null && alertmessage != null)
                    {
                        if (_pluginsSettings.PuppeteerOptions.IsAlertApplicable)
                        {
                            if (brokerComposite.LicenseOutput != null)
                            {
                                if (brokerComposite.LicenseOutput.Data == null || brokerComposite.LicenseOutput.GetDataFormat() == DataFormat.Null || brokerComposite.LicenseOutput.GetDataFormat() == DataFormat.Unknown || brokerComposite.ExecutionStatus.Value == BrokerExecutionStatus.Failed)
                                {
                                    if (!string.IsNullOrEmpty(alertmessage.Alert.Message))
                                    {
                                        alertmessage.AlertActionType = nameof(SAASAgentAlert);
                                        await _brokerHubConnectorService.SendAlertRequestAsync(alertmessage, _pluginsSettings.PuppeteerOptions.Compress);
                                    }
                                }    
                            }    
                        }
                    }
                    
                    if (usageReportMessage != null && usageReportMessage.Data != null && usageReportMessage.GetDataFormat() != DataFormat.Null && usageReportMessage.GetDataFormat() != DataFormat.Unknown)
                    {
                        if (credential.LocalStorageEnabled)
                        {
                            await _mediator.Send(new AddJsonFileToLocalStorageForUsageCommand(credential.PluginType.ToString(), usageReportMessage.GetDataAsJson()));    
                        }
                        await _brokerHubConnectorService.SendUsageReportRequestAsync(usageReportMessage, _pluginsSettings.PuppeteerOptions.Compress);
                    }
                }
                
                // AI Usage Report collection
                if (credential.PluginType.IsTokenUsageCapable())
                {
                    // AI usage is collected only when the plugin type is token-usage capable and
                    // the plugin instance implements IAIUsagePlugin. It runs after all other
                    // messages are sent, and any exception it throws goes to the general catch.
                    if (credential.Plugin is IAIUsagePlugin aiUsagePlugin)
                    {
                        await _aiUsageReportingService.CollectAndSendAsync(aiUsagePlugin, credentialId, _pluginsSettings.PuppeteerOptions.Compress);    
                    }
                }

                // The credential's request time is updated only when every step above finished
                // without throwing. A deferred run or a failed run leaves the previous time in
                // place.
                await _mediator.Send(new UpdateCredentialRequestTimeCommand(credentialId));
                _logger.LogInformation("Report Data Inquiry for job of credential finish '{CredentialId}'.", credentialId);
            }
            catch (ProtectedDataSupportedException ex)
            {
                // This catch must stay ahead of the general one so the specific exception is not
                // handled twice. It is the only catch that changes the sync status: the credential
                // is marked as an error with the fixed logon-change message, and the exception's
                // own text goes into the alert.
                _logger.LogError(ex,"ProtectedDataSupportedException error for credential '{CredentialId}' and customer '{CustomerName}'", credentialId,customerName);
                await _pluginSyncStatusWorker.SetStatusByServerStatusAsync(credentialId, ServerStatusError, ProtectedDataErrorMessage, context.CancellationToken.ShutdownToken);
                alertmessage = GetAgentAlertMessage(ex.Message,credentialId, "Generic");
                if (_pluginsSettings.PuppeteerOptions.IsAlertApplicable)
                {
                    await _brokerHubConnectorService.SendAlertRequestAsync(alertmessage, _pluginsSettings.PuppeteerOptions.Compress);
                }

                // Rethrowing lets Hangfire record the run as failed instead of succeeded.
                throw;
            }
            catch (Exception e)
            {
                // brokerComposite is null here when the failure came before a builder returned.
                // The sync status is left as the builder last set it.
                _logger.LogError(e,"ReportDataInquiryAsync error for credential '{CredentialId}' and customer '{Customer}' BrokerCompositeMessage '{BrokerComposite}'.", credentialId,customerName,brokerComposite);
                alertmessage = GetAgentAlertMessage(e.Message,credentialId, "Generic");
                if (_pluginsSettings.PuppeteerOptions.IsAlertApplicable)
                {
                    await _brokerHubConnectorService.SendAlertRequestAsync(alertmessage, _pluginsSettings.PuppeteerOptions.Compress);
                }

                throw;
            }    
        }
    }

    /// <summary>
    /// Queues the whitelist import only for listed-tenant plugin types, and only when no record
    /// exists yet. ImportWhiteListDataAsync creates the record at its start, so later runs skip
    /// this step even if that import failed partway.
    /// </summary>
    private async Task ImportSpecificConfigurationFirstTime(int credentialId, string tenantId, PluginType pluginType, TimeSpan delay)
    {
        _logger.LogDebug("Starting ImportSpecificConfigurationFirstTime for CredentialId: {CredentialId}, TenantId: {TenantId}, PluginType: {PluginType}", 
            credentialId, 
            tenantId, 
            pluginType);

        // This uses the IsListedTenantsType extension, while the scheduling method checks
        // GetSpecificConfigurationTypes.IsListedTenantsType. Both must agree for the import to be
        // queued.
        if (pluginType.IsListedTenantsType())
        {
            _logger.LogDebug("Plugin type {PluginType} supports listed tenants - checking for existing data", 
                pluginType);
            
            var listedTenantsData = _persistorService.GetListedTenantsDataByCredentialId(credentialId);
            if (listedTenantsData == null)
            {
                _logger.LogInformation("No existing listed tenants data found for CredentialId: {CredentialId} - scheduling extraction job", 
                    credentialId);
                
                // The delay passed in from ReportDataInquiryAsync is PublishDelay in seconds.
                await ScheduleOneTimeJobForSpecificConfigurationExtractionAsync(credentialId, tenantId, pluginType, delay);
            }
            else
            {
                _logger.LogDebug("Existing listed tenants data found for CredentialId: {CredentialId} - skipping extraction job", 
                    credentialId);
            }
        }
        else
        {
            _logger.LogDebug("Plugin type {PluginType} does not support listed tenants - no action needed", 
                pluginType);
        }

        _logger.LogDebug("Completed ImportSpecificConfigurationFirstTime for CredentialId: {CredentialId}", 
            credentialId);
    }

    
    /// <summary>
    /// Schedules a one-time job for report data inquiry.
    /// </summary>
    /// <param name="credentialId">The ID of the credential.</param>
    public Task ScheduleOneTimeJobAsync(int credentialId, string tenantId,  TimeSpan delay)
    {
        // BackgroundJob.Schedule creates a standalone delayed job, not tied to the recurring job
        // id. It carries the same DisableConcurrentExecution attribute and again receives a null
        // context that Hangfire fills in when it runs.
        BackgroundJob.Schedule(() => ReportDataInquiryAsync(credentialId, tenantId, null),delay);
        _logger.LogInformation("Scheduled one-time execution for job of credential '{CredentialId}' to run after {Delay}.", credentialId, delay);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The SaaS Agent update (StartSaaSAgentUpdatingCommand) runs as a one-off job after the delay.
    /// </summary>
    public Task ScheduleOneTimeJobUpdateSaaSAgentAsync(TimeSpan delay)
    {
        // The generic Schedule form has Hangfire resolve an IMediator when the job executes,
        // instead of capturing this instance's _mediator. The command is sent with no
        // cancellation.
        BackgroundJob.Schedule<IMediator>(mediator => mediator.Send(new StartSaaSAgentUpdatingCommand(), CancellationToken.None), delay);
        _logger.LogInformation("Scheduled one-time SaaS Agent update to run after {Delay}.", delay);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Only listed-tenant plugin types have a one-off configuration job. Other types are logged and
    /// return without scheduling anything.
    /// </summary>
    public Task ScheduleOneTimeJobForSpecificConfigurationExtractionAsync(int credentialId, string tenantId, PluginType pluginType, TimeSpan delay)
    {
        
        if (GetSpecificConfigurationTypes.IsListedTenantsType(pluginType))
        {
            // The import job is scheduled with a null context; Hangfire supplies the
            // PerformContext that ImportWhiteListDataAsync reads when it runs.
            BackgroundJob.Schedule(() => ImportWhiteListDataAsync(credentialId, tenantId, null),delay);    
        }
        else
        {
         _logger.LogInformation("There is no One Time job appropriate for this specific configuration for credential '{CredentialId}' and plugin '{PluginType}'.", credentialId, pluginType);
         return Task.CompletedTask;
        }
        
        _logger.LogInformation("Scheduled one-time execution for job of credential '{CredentialId}' to run after {Delay}.", credentialId, delay);
        return Task.CompletedTask;
    }

    /// <summary>
    /// A second execution of this method waits up to 120 seconds for the lock held by a concurrent
    /// one before Hangfire gives up on it.
    /// </summary>
    [DisableConcurrentExecution(timeoutInSeconds: 120)]
    public async Task ImportWhiteListDataAsync(int credentialId, string customerName, PerformContext? context)
    {
        using (TenantUtils.LogTenant(_logger, customerName))
        {
            try
            {
                // As in ReportDataInquiryAsync, the context must come from Hangfire, or reading
                // the job id fails.
                _logger.LogInformation("The WhiteList import job {Id} has started for credential id {CredentialId}, customer {TenantId}", 
                    context.BackgroundJob.Id, credentialId, customerName);
                
                // A missing credential goes to the catch below, which clears the flag on any
                // existing record and rethrows.
                var credential = await _mediator.Send(new GetCredentialByIdConvertedQuery(credentialId,customerName)) 
                                 ?? throw new NotFoundException();

                var listedTenantsData = _persistorService.GetListedTenantsDataByCredentialId(credentialId);
                // A first import creates the record directly through the persistor, with empty
                // lists and the flag set. An existing record is only flagged through the update
                // command, so its whitelist is kept.
                if (listedTenantsData == null)
                {
                    listedTenantsData = new ListedTenantsData()
                    {
                        CredentialId = credentialId,
                        IsSynchronizationInProcess = true,
                        AvailableTenantData = new List<string>(),
                        WhiteListedTenantData = new List<string>()
                    };
                    
                    _persistorService.AddListedTenantsData(listedTenantsData);
                }
                else
                {
                    listedTenantsData.IsSynchronizationInProcess = true;
                    await _mediator.Send(new UpdateListedTenantsDataByCredentialId(credentialId,listedTenantsData));      
                }
                
                _logger.LogInformation("Starting WhiteList data import for credential '{CredentialId}'.", credentialId);
                ProtectCredentialsDto? protectCredentialsDto = null;
                
                // Stored credentials are read only when the credential uses the protected store
                // and the plugin accepts external user data.
                if (credential.IsProtectedCredentialStore && credential.Plugin.IsExternalUserDataApplicable())
                {
                    protectCredentialsDto = await GetProtectedDataAsync(credential.CredentialId);
                }

                List<string>? result;

                // Both the user name and the password must be non-empty to be used, and the
                // password is decrypted with Encryption.SafeDecrypt first. Otherwise the plugin
                // gets empty strings; SSO is passed in both cases.
                if (protectCredentialsDto is not null && !string.IsNullOrEmpty(protectCredentialsDto.UserName) && !string.IsNullOrEmpty(protectCredentialsDto.Password))
                {
                    result = await credential.Plugin.GetContextIdAndAliases(protectCredentialsDto.UserName, Encryption.SafeDecrypt(protectCredentialsDto.Password), credential.SSO);
                }
                else
                {
                    result = await credential.Plugin.GetContextIdAndAliases(string.Empty, string.Empty, credential.SSO);
                }
                // The record is read again after the plugin call instead of reusing the earlier
                // reference. Only AvailableTenantData and the flag change, so the whitelisted data
                // is preserved. If the record is gone by now, the result is not saved.
                var existsListedTenantsData = _persistorService.GetListedTenantsDataByCredentialId(credentialId);
                if (existsListedTenantsData != null)
                {
                    existsListedTenantsData.AvailableTenantData = result;
                    existsListedTenantsData.IsSynchronizationInProcess = false;
                    await _mediator.Send(new UpdateListedTenantsDataByCredentialId(credentialId,existsListedTenantsData));
                }

                // A null result from the plugin is logged as zero items.
                _logger.LogInformation("WhiteList data import completed for credential '{CredentialId}'. Found {Count} items.", 
                    credentialId, result?.Count ?? 0);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "ImportWhiteListDataAsync error for credential '{CredentialId}' and customer '{Customer}'.", credentialId, customerName);
                
                // Update synchronization status on error
                try
                {
                    var listedTenantsData = _persistorService.GetListedTenantsDataByCredentialId(credentialId);
                    if (listedTenantsData != null)
                    {
                        listedTenantsData.IsSynchronizationInProcess = false;
                        await _mediator.Send(new UpdateListedTenantsDataByCredentialId(credentialId, listedTenantsData));
                    }
                }
                catch (Exception innerEx)
                {
                    _logger.LogError(innerEx, "Failed to update synchronization status after error for credential '{CredentialId}'.", credentialId);
                }
                
                throw;
            }
        }
    }
    
    /// <summary>
    /// Asks the plugin for LAC data and wraps it in a LAC envelope. Datalmutil and numEvents are
    /// parallel lists read by the same index. For Datalmutil [a, null, c] and numEvents ["", "x",
    /// "3"], two messages are produced: a with the plain vendor, and c with the vendor followed by
    /// " - 3".
    /// </summary>
    private static async Task<LACMessage.CloudBrokerAgentLACMessage> GetLACMessageAsync(CredentialsConvertedDto credential)
    {
        // The CloudBrokerAgentId environment variable must be set; when it is missing, the
        // ToString call throws.
        var brokerid = Environment.GetEnvironmentVariable("CloudBrokerAgentId")!.ToString();
        (List<object?> Datalmutil, List<string> numEvents) result = await credential.Plugin.GetLacMessage(string.Empty, string.Empty, string.Empty);
        var serverLacData = new List<LACMessage.LACMessage>();
        var licenseType = credential.Plugin.GetLmType();
        var vendor = credential.Plugin.GetVendor();
        var serverDetail = await credential.Plugin.GetServerAsync();
        // The index advances for null entries too, which keeps it aligned with numEvents after a
        // skipped item.
        var index = 0;
        foreach (var data in result.Datalmutil)
        {
            if (data != null)
            {
                LacServer server;
                // An empty numEvents entry keeps the plain vendor name. A non-empty entry is
                // appended after " - ". The host name always gets the broker id suffix.
                if (string.IsNullOrEmpty(result.numEvents[index]))
                {
                    server = new LacServer()
                    {
                        LmType = licenseType,
                        OutputFormat = LmTypeHelper.GetLmTypefetch(licenseType),
                        ServerHost = serverDetail.Name + "-" + brokerid,
                        ServerPort = serverDetail.Port,
                        Vendor = vendor
                    };
                }
                else
                {
                    server = new LacServer()
                    {
                        LmType = licenseType,
                        OutputFormat = LmTypeHelper.GetLmTypefetch(licenseType),
                        ServerHost = serverDetail.Name + "-" + brokerid,
                        ServerPort = serverDetail.Port,
                        Vendor = vendor + " - " + result.numEvents[index]
                    };
                }
                serverLacData.Add(new LACMessage.LACMessage()
                {
                    Server = server,
                    Data = data,
                    Source = BrokerSource.Saas
                });
            }

            index++;
        }
        var laconfigMsg = new LACMessage.CloudBrokerAgentLACMessage()
        {
            Messages = serverLacData
        };

        // Unlike the composite messages, which use the UTC zone id, the LAC envelope records local
        // time alongside UTC time and the machine's local zone id.
        laconfigMsg.BrokerId = brokerid;
        laconfigMsg.ServerLocalTime = DateTime.Now;
        laconfigMsg.ServerUtcTime = DateTime.UtcNow;
        laconfigMsg.IsOffline = false;
        laconfigMsg.MsgId = -1;
        laconfigMsg.Timezone = TimeZoneInfo.Local.Id;
        laconfigMsg.Source = BrokerSource.Saas;

        return laconfigMsg;
    }
    
    /// <summary>
    /// Builds the LAC envelope from data a builder already fetched, using the Server passed in for
    /// host and port. numEvents must have at least as many entries as Datalmutil, since both are
    /// read by the same index.
    /// </summary>
    private static LACMessage.CloudBrokerAgentLACMessage GetLACMessage((List<object?>? Datalmutil, List<string> numEvents) dataVendor, CredentialsConvertedDto credential, Server server)
    {
        var brokerid = Environment.GetEnvironmentVariable("CloudBrokerAgentId")!.ToString();
        
        var serverLacData = new List<LACMessage.LACMessage>();
        // With no plugin data, an envelope with an empty message list is returned.
        // ReportDataInquiryAsync then skips sending it because its count is zero.
        if (dataVendor.Datalmutil == null)
        {
            var errorMsg = new LACMessage.CloudBrokerAgentLACMessage()
            {
                Messages = serverLacData
            };
            
            errorMsg.BrokerId = brokerid;
            errorMsg.ServerLocalTime = DateTime.Now;
            errorMsg.ServerUtcTime = DateTime.UtcNow;
            errorMsg.IsOffline = false;
            errorMsg.MsgId = -1;
            errorMsg.Timezone = TimeZoneInfo.Local.Id;
            errorMsg.Source = BrokerSource.Saas;

            return errorMsg;
        }
        
        var licenseType = credential.Plugin.GetLmType();
        var vendor = credential.Plugin.GetVendor();
        var index = 0;
        foreach (var data in dataVendor.Datalmutil)
        {
            if (data != null)
            {
                LacServer serverDetail;
                // Same vendor rule as GetLACMessageAsync: only a non-empty numEvents entry adds
                // the " - " suffix to the vendor name.
                if (string.IsNullOrEmpty(dataVendor.numEvents[index]))
                {
                    serverDetail = new LacServer()
                    {
                        OutputFormat = LmTypeHelper.GetLmTypefetch(licenseType),
                        LmType = licenseType,
                        ServerHost = server.Name+ "-" + brokerid,
                        ServerPort = server.Port,
                        Vendor = vendor
                    };    
                }
                else
                {
                    serverDetail = new LacServer()
                    {
                        OutputFormat = LmTypeHelper.GetLmTypefetch(licenseType),
                        LmType = licenseType,
                        ServerHost = server.Name+ "-" + brokerid,
                        ServerPort = server.Port,
                        Vendor = vendor + " - " + dataVendor.numEvents[index]
                    };
                }
                serverLacData.Add(new LACMessage.LACMessage()
                {
                    Server = serverDetail,
                    Data = data,
                    Source = BrokerSource.Saas
                });
            }

            index++;
        }
        var laconfigMsg = new LACMessage.CloudBrokerAgentLACMessage()
        {
            Messages = serverLacData
        };
        
        laconfigMsg.BrokerId = brokerid;
        laconfigMsg.ServerLocalTime = DateTime.Now;
        laconfigMsg.ServerUtcTime = DateTime.UtcNow;
        laconfigMsg.IsOffline = false;
        laconfigMsg.MsgId = -1;
        laconfigMsg.Timezone = TimeZoneInfo.Local.Id;
        laconfigMsg.Source = BrokerSource.Saas;

        return laconfigMsg;
    }

    /// <summary>
    /// Builds the generic failure alert used for port conflicts and for caught exceptions; every
    /// caller in this class passes "Generic" as pluginType. For credential 42 and broker id B1,
    /// HostName becomes "Generic-42-B1". Unlike the builders' alerts, it marks IsOffline true and
    /// stamps both times from the current UTC ticks.
    /// </summary>
    private CloudBrokerAgentAlertMessage<SAASAgentAlert> GetAgentAlertMessage(string message, int credential, string pluginType)  
    {
       
        var brokerId = Environment.GetEnvironmentVariable("CloudBrokerAgentId")!.ToString();
        // The machine's lowercase host name is put into the alert text so the failing agent host
        // can be located.
        var hostName =Dns.GetHostName().ToLowerInvariant() ?? "No Host" ;
        var alert = new CloudBrokerAgentAlertMessage<SAASAgentAlert>
        {
            BrokerId = brokerId,
            IsOffline = true,
            ServerLocalTime = DateTime.UtcNow.Ticks.GetUnixTimeStampToUtcTime(),
            ServerUtcTime = DateTime.UtcNow.Ticks.GetUnixTimeStampToUtcTime(),
            MsgId = -1,
            Alert = new SAASAgentAlert()
            {
                BrokerId = brokerId,
                HostName = $"{pluginType}-{credential}-{brokerId}",
                Source = BrokerSource.Saas,
                Service = pluginType,
                TenantId = brokerId,
                Message = $"SAAS Agent({brokerId}) has failed due to this error '{message}'. Please check the SAAS Agent on hostname '{hostName}'.",
                ServiceType = pluginType
            },
            Timezone = TimeZoneInfo.Utc.Id,
            Source = BrokerSource.Saas,
            AlertActionType = nameof(SAASAgentAlert)
        };

        return alert;
    }   
    
    /// <summary>
    /// Custom analysis path that also yields LAC and usage data: Item1 is the analysis result,
    /// Item2 the LAC data, and Item3 the usage report text. The sync status can be written up to
    /// three times: first with no message, then by the analysis outcome, then by the usage step.
    /// For example, a successful analysis with Item3 "" still ends with the error status "Usage
    /// report data is empty" while the composite stays Success.
    /// </summary>
    private async Task<(CloudBrokerAgentCompositeMessage,LACMessage.CloudBrokerAgentLACMessage, BrokerUsageReportMessage?, CloudBrokerAgentAlertMessage<SAASAgentAlert>)> 
        GetBrokerCompositeMessageFromCustomAnalysisDataWithUsageReportAsync(CredentialsConvertedDto credential,CancellationToken cancellationToken)
    {
        var brokerid = Environment.GetEnvironmentVariable("CloudBrokerAgentId")!.ToString();
        var hostName = Dns.GetHostName().ToLowerInvariant() ?? throw new NotFoundException("No Host Name found");
        var server = await credential.Plugin.GetServerAsync();
        
        ProtectCredentialsDto? protectCredentialsDto = null;
        if (credential.IsProtectedCredentialStore && credential.Plugin.IsExternalUserDataApplicable())
        {
            protectCredentialsDto = await GetProtectedDataAsync(credential.CredentialId);
        }
        // Three cases: stored credentials with both user name and password decrypt the password,
        // while a missing value or no stored record sends empty strings. SSO and the whitelist are
        // passed in every case.
        var customAnalysisResultWithUsageReport = protectCredentialsDto != null
            ? !string.IsNullOrEmpty(protectCredentialsDto.UserName) && !string.IsNullOrEmpty(protectCredentialsDto.Password)
                ? await credential.Plugin.GetCustomAnalysisWithLACandUsageReportDataAsync(false,protectCredentialsDto.UserName, Encryption.SafeDecrypt(protectCredentialsDto.Password), credential.SSO, GetWhiteListData(credential.CredentialId))
                : await credential.Plugin.GetCustomAnalysisWithLACandUsageReportDataAsync(false,string.Empty, string.Empty, credential.SSO, GetWhiteListData(credential.CredentialId))
            : await credential.Plugin.GetCustomAnalysisWithLACandUsageReportDataAsync(false,string.Empty, string.Empty, credential.SSO, GetWhiteListData(credential.CredentialId));
        
        var customAnalysisResult = customAnalysisResultWithUsageReport.Item1;
        // The LAC envelope is built from Item2 with the plugin's server, before any status or
        // composite work.
        var lacMessage = GetLACMessage(customAnalysisResultWithUsageReport.Item2,credential,server);
        // Records the server's reported status with no message first. The analysis outcome below
        // then overwrites it with a completion or error message.
        await _pluginSyncStatusWorker.SetStatusByServerStatusAsync(credential.CredentialId, server.ServerStatus, null, cancellationToken);
        // For the CloudLicenseDataService type, the mapped output format is forced to HTML.
        var serverInfo = _mapper.Map<BrokerServerInfo>(server);
        //To fix the output format and server host issue because of new data service
        if (credential.PluginType == PluginType.CloudLicenseDataService)
        {
            serverInfo.OutputFormat = BrokerOutPutFormat.HTML;
        }

        // Synonyms must be built before ServerHost is changed, or the broker id would be appended
        // twice. For host "lic01" and broker id "B7", both HostSynonyms[0] and ServerHost become
        // "lic01-B7".
        serverInfo.HostSynonyms = new List<string>(1){serverInfo.ServerHost+ "-" + brokerid};
        serverInfo.ServerHost = serverInfo.ServerHost+ "-" + brokerid;
        // On success, Data carries the analysis Result. On failure the same Result becomes the
        // StatusDescription and Data is cleared below.
        var brokerRequestDetail = new BrokerRequestDetails()
        {
            CommandKey = BrokerCommands.SetAllData,
            Data = customAnalysisResult.Result,
            ExecutionLocalDate = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            ReadInterval = JobDetails.GetIntervalSecond(credential.SampleRateOptions)
        };
            
        var compositeMessage = new CloudBrokerAgentCompositeMessage()
        {
            BrokerId = brokerid,
            IsOffline =  server.IsOfflineServer,
            ServerLocalTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            MsgId = -1,
            LicenseOutput = brokerRequestDetail,
            ServerInfo = serverInfo,
            MachineName = hostName,
            Timezone = TimeZoneInfo.Utc.Id,
            Source = BrokerSource.Saas
        };

        // This placeholder alert sets no Message and is returned when the analysis succeeds. It is
        // replaced below with a filled-in alert only on failure.
        var agentAlert = new CloudBrokerAgentAlertMessage<SAASAgentAlert>
        {
            BrokerId = brokerid,
            IsOffline =  server.IsOfflineServer,
            ServerLocalTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            ServerUtcTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            MsgId = -1,
            Alert = new SAASAgentAlert(),
            Timezone = TimeZoneInfo.Utc.Id,
            Source = BrokerSource.Saas,
            AlertActionType = nameof(SAASAgentAlert)
        };
        
        // Success records SyncCompletedMessage. Failure records the error status with the analysis
        // Result as its message, clears the license data, and builds an alert naming the plugin,
        // the suffixed host and the Result.
        if (customAnalysisResult.IsSuccessful)
        {
            await _pluginSyncStatusWorker.SetStatusByServerStatusAsync(credential.CredentialId, server.ServerStatus, SyncCompletedMessage, cancellationToken);
            compositeMessage.ExecutionStatus = BrokerExecutionStatus.Success;
        }
        else
        {
            await _pluginSyncStatusWorker.SetStatusByServerStatusAsync(credential.CredentialId, ServerStatusError, customAnalysisResult.Result, cancellationToken);
            compositeMessage.ExecutionStatus = BrokerExecutionStatus.Failed;
            compositeMessage.StatusDescription = customAnalysisResult.Result;
            compositeMessage.LicenseOutput.Data = "";
            agentAlert = new CloudBrokerAgentAlertMessage<SAASAgentAlert>
            {
                BrokerId = brokerid,
                IsOffline =  server.IsOfflineServer,
                ServerLocalTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
                ServerUtcTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
                MsgId = -1,
                Alert = new SAASAgentAlert()
                {
                    BrokerId = brokerid,
                    HostName = serverInfo.ServerHost,
                    Source = BrokerSource.Saas,
                    Service = serverInfo.OutputFormat.GetDescriptionOrValue(),
                    TenantId = brokerid,
                    Message = $"{credential.PluginType.GetPluginName()} ({serverInfo.ServerHost}) has failed due to '{customAnalysisResult.Result}'. Please check the SAAS Agent on hostname '{hostName}'.",
                    ServiceType = credential.PluginType.GetPluginName()
                },
                Timezone = TimeZoneInfo.Utc.Id,
                Source = BrokerSource.Saas,
                AlertActionType = nameof(SAASAgentAlert)
            };
        }

        // The initial status reflects only whether the usage text is empty. The length check below
        // then sets it again and also updates the sync status.
        BrokerUsageReportMessage? brokerUsageReportMessage = new BrokerUsageReportMessage()
        {
            BrokerId = brokerid,
            IsOffline =  server.IsOfflineServer,
            ServerLocalTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            MsgId = -1,
            Data = customAnalysisResultWithUsageReport.Item3,
            ServerInfo = serverInfo,
            MachineName = hostName,
            Timezone = TimeZoneInfo.Utc.Id,
            Source = BrokerSource.Saas,
            ExecutionStatus = string.IsNullOrEmpty(customAnalysisResultWithUsageReport.Item3) ? BrokerExecutionStatus.Failed : BrokerExecutionStatus.Success, 
            ServerUtcTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime()
        };

        // A non-empty usage report rewrites the completion status only if the analysis also
        // succeeded, so an analysis error is not overwritten. An empty report always records the
        // error status and clears Data.
        if (customAnalysisResultWithUsageReport.Item3.Length >= 1)
        {
            if (customAnalysisResult.IsSuccessful)
            {
                await _pluginSyncStatusWorker.SetStatusByServerStatusAsync(credential.CredentialId, server.ServerStatus, SyncCompletedMessage, cancellationToken);
            }
            brokerUsageReportMessage.ExecutionStatus = BrokerExecutionStatus.Success; 
        }
        else
        {
            await _pluginSyncStatusWorker.SetStatusByServerStatusAsync(credential.CredentialId, ServerStatusError, "Usage report data is empty", cancellationToken);
            brokerUsageReportMessage.ExecutionStatus = BrokerExecutionStatus.Failed;
            brokerUsageReportMessage.Data = "";
        }
        
        return (compositeMessage,lacMessage, brokerUsageReportMessage, agentAlert);

    }
    
    /// <summary>
    /// Same flow as the usage-report variant, without the usage message. Here SSO is forwarded only
    /// when both stored user name and password are present; otherwise an empty string goes in its
    /// place.
    /// </summary>
    private async Task<(CloudBrokerAgentCompositeMessage,LACMessage.CloudBrokerAgentLACMessage, CloudBrokerAgentAlertMessage<SAASAgentAlert>)> 
        GetBrokerCompositeMessageFromCustomAnalysisDataWithLACAsync(CredentialsConvertedDto credential,CancellationToken cancellationToken)
    {
        var brokerid = Environment.GetEnvironmentVariable("CloudBrokerAgentId")!.ToString();
        var hostName = Dns.GetHostName().ToLowerInvariant() ?? throw new NotFoundException("No Host Name found");
        var server = await credential.Plugin.GetServerAsync();
        
        ProtectCredentialsDto? protectCredentialsDto = null;
        if (credential.IsProtectedCredentialStore && credential.Plugin.IsExternalUserDataApplicable())
        {
            protectCredentialsDto = await GetProtectedDataAsync(credential.CredentialId);
        }
        var customAnalysisResultWithUsageReport = protectCredentialsDto != null
            ? !string.IsNullOrEmpty(protectCredentialsDto.UserName) && !string.IsNullOrEmpty(protectCredentialsDto.Password)
                ? await credential.Plugin.GetCustomAnalysisWithLACDataAsync(false,protectCredentialsDto.UserName, Encryption.SafeDecrypt(protectCredentialsDto.Password), credential.SSO, GetWhiteListData(credential.CredentialId))
                : await credential.Plugin.GetCustomAnalysisWithLACDataAsync(false,string.Empty, string.Empty, string.Empty, GetWhiteListData(credential.CredentialId))
            : await credential.Plugin.GetCustomAnalysisWithLACDataAsync(false,string.Empty, string.Empty, string.Empty, GetWhiteListData(credential.CredentialId));
        
        // Item2 holds the LAC data. It becomes an empty envelope when the plugin returned none.
        var customAnalysisResult = customAnalysisResultWithUsageReport.Item1;
        var lacMessage = GetLACMessage(customAnalysisResultWithUsageReport.Item2,credential,server);
        await _pluginSyncStatusWorker.SetStatusByServerStatusAsync(credential.CredentialId, server.ServerStatus, null, cancellationToken);
        // The remaining steps match the usage-report variant: the HTML override, the host suffix,
        // the placeholder alert, and an outcome-driven status and alert.
        var serverInfo = _mapper.Map<BrokerServerInfo>(server);
        if (credential.PluginType == PluginType.CloudLicenseDataService)
        {
            serverInfo.OutputFormat = BrokerOutPutFormat.HTML;
        }

        serverInfo.HostSynonyms = new List<string>(1){serverInfo.ServerHost+ "-" + brokerid};
        serverInfo.ServerHost = serverInfo.ServerHost+ "-" + brokerid;
        var brokerRequestDetail = new BrokerRequestDetails()
        {
            CommandKey = BrokerCommands.SetAllData,
            Data = customAnalysisResult.Result,
            ExecutionLocalDate = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            ReadInterval = JobDetails.GetIntervalSecond(credential.SampleRateOptions)
        };
            
        var compositeMessage = new CloudBrokerAgentCompositeMessage()
        {
            BrokerId = brokerid,
            IsOffline =  server.IsOfflineServer,
            ServerLocalTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            MsgId = -1,
            LicenseOutput = brokerRequestDetail,
            ServerInfo = serverInfo,
            MachineName = hostName,
            Timezone = TimeZoneInfo.Utc.Id,
            Source = BrokerSource.Saas
        };

        var agentAlert = new CloudBrokerAgentAlertMessage<SAASAgentAlert>
        {
            BrokerId = brokerid,
            IsOffline =  server.IsOfflineServer,
            ServerLocalTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            ServerUtcTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            MsgId = -1,
            Alert = new SAASAgentAlert(),
            Timezone = TimeZoneInfo.Utc.Id,
            Source = BrokerSource.Saas,
            AlertActionType = nameof(SAASAgentAlert)
        };
        
        if (customAnalysisResult.IsSuccessful)
        {
            await _pluginSyncStatusWorker.SetStatusByServerStatusAsync(credential.CredentialId, server.ServerStatus, SyncCompletedMessage, cancellationToken);
            compositeMessage.ExecutionStatus = BrokerExecutionStatus.Success;
        }
        else
        {
            await _pluginSyncStatusWorker.SetStatusByServerStatusAsync(credential.CredentialId, ServerStatusError, customAnalysisResult.Result, cancellationToken);
            compositeMessage.ExecutionStatus = BrokerExecutionStatus.Failed;
            compositeMessage.StatusDescription = customAnalysisResult.Result;
            compositeMessage.LicenseOutput.Data = "";
            agentAlert = new CloudBrokerAgentAlertMessage<SAASAgentAlert>
            {
                BrokerId = brokerid,
                IsOffline =  server.IsOfflineServer,
                ServerLocalTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
                ServerUtcTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
                MsgId = -1,
                Alert = new SAASAgentAlert()
                {
                    BrokerId = brokerid,
                    HostName = serverInfo.ServerHost,
                    Source = BrokerSource.Saas,
                    Service = serverInfo.OutputFormat.GetDescriptionOrValue(),
                    TenantId = brokerid,
                    Message = $"{credential.PluginType.GetPluginName()} ({serverInfo.ServerHost}) has failed due to '{customAnalysisResult.Result}'. Please check the SAAS Agent on hostname '{hostName}'.",
                    ServiceType = credential.PluginType.GetPluginName()
                },
                Timezone = TimeZoneInfo.Utc.Id,
                Source = BrokerSource.Saas,
                AlertActionType = nameof(SAASAgentAlert)
            };
        }
        
        return (compositeMessage,lacMessage, agentAlert);
    }
    
    /// <summary>
    /// Looks up the stored credentials by the credential id that every caller passes. A null result
    /// makes callers fall back to empty user name and password.
    /// </summary>
    private async Task<ProtectCredentialsDto?> GetProtectedDataAsync(int Id)
    {
        return await _mediator.Send(new GetProtectCredentialByPluginIdQuery(Id));
    }
    
    /// <summary>
    /// Scanner-worker path with LAC. IPluginLicScannerWithLACWorker is resolved from the service
    /// provider on each call and returns the server together with its LAC data.
    /// </summary>
    private async Task<(CloudBrokerAgentCompositeMessage,LACMessage.CloudBrokerAgentLACMessage, CloudBrokerAgentAlertMessage<SAASAgentAlert>)> GetBrokerCompositeMessageWithLACAsync(CredentialsConvertedDto credential, CancellationToken cancellationToken)
    {
        var brokerid = Environment.GetEnvironmentVariable("CloudBrokerAgentId")!.ToString();
        var hostName = Dns.GetHostName().ToLowerInvariant() ?? throw new NotFoundException("No Host Name found");
        var pluginLicWorker = _serviceProvider.GetRequiredService<IPluginLicScannerWithLACWorker>();
        ProtectCredentialsDto? protectCredentialsDto = null;
        
        if (credential.IsProtectedCredentialStore && credential.Plugin.IsExternalUserDataApplicable())
        {
            protectCredentialsDto = await GetProtectedDataAsync(credential.CredentialId);
        }
        
        // Three credential cases: user name, decrypted password and AccountUrl when all three are
        // set; user name and password with an empty URL; otherwise all empty strings.
        var serverLicenseData = protectCredentialsDto != null
            ? !string.IsNullOrEmpty(protectCredentialsDto.UserName) && !string.IsNullOrEmpty(protectCredentialsDto.Password) && !string.IsNullOrEmpty(protectCredentialsDto.AccountUrl)
                ? await pluginLicWorker.GetServerLicenseDataAsync(credential,protectCredentialsDto.UserName, 
                    Encryption.SafeDecrypt(protectCredentialsDto.Password), protectCredentialsDto.AccountUrl)
                : !string.IsNullOrEmpty(protectCredentialsDto.UserName) && !string.IsNullOrEmpty(protectCredentialsDto.Password)
                    ? await pluginLicWorker.GetServerLicenseDataAsync(credential,protectCredentialsDto.UserName,
                        Encryption.SafeDecrypt(protectCredentialsDto.Password), "")
                    : await pluginLicWorker.GetServerLicenseDataAsync(credential,"", "", "")
            : await pluginLicWorker.GetServerLicenseDataAsync(credential,"", "", "");

        var server = serverLicenseData.Item1;
        var lacData = serverLicenseData.Item2;
        // Records the server's reported status with no message. This builder does not write a
        // completion message afterwards.
        await _pluginSyncStatusWorker.SetStatusByServerStatusAsync(credential.CredentialId, server.ServerStatus, null, cancellationToken);
        // Validation runs only when the status is exactly "ok", compared case-sensitively, so "OK"
        // skips it. A validation failure throws and is handled by ReportDataInquiryAsync's general
        // catch.
        if (server.ServerStatus.Equals("ok", StringComparison.Ordinal))
        {
            await ValidateServerAsync(server);    
        }
        
        // The server object's string form is the license payload sent to the hub.
        var brokerRequestDetail = new BrokerRequestDetails()
        {
            CommandKey = BrokerCommands.SetAllData,
            Data = server.ToString(),
            ExecutionLocalDate = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            ReadInterval = JobDetails.GetIntervalSecond(credential.SampleRateOptions)
        };
            
        var serverInfo = _mapper.Map<BrokerServerInfo>(server);
        // The server info is sent with IsReadLicFile cleared.
        serverInfo.IsReadLicFile = false;
        // Same ordering as the custom analysis builders: synonyms first, then the suffixed
        // ServerHost.
        serverInfo.HostSynonyms = new List<string>(1){serverInfo.ServerHost+ "-" + brokerid};
        serverInfo.ServerHost = serverInfo.ServerHost+ "-" + brokerid;
        var compositeMessage = new CloudBrokerAgentCompositeMessage()
        {
            BrokerId = brokerid,
            IsOffline =  server.IsOfflineServer,
            ServerLocalTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            ServerUtcTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            MsgId = -1,
            LicenseOutput = brokerRequestDetail,
            ExecutionStatus =  server.ServerStatus.Equals("ok", StringComparison.Ordinal) ? BrokerExecutionStatus.Success : BrokerExecutionStatus.Failed,
            StatusDescription = server.ServerStatus.Equals("ok", StringComparison.Ordinal) ? null : server.ServerStatus,
            ServerInfo = serverInfo,
            MachineName = hostName,
            Timezone = TimeZoneInfo.Utc.Id,
            Source = BrokerSource.Saas
        };

        // A failed status empties the payload, so the alert conditions in ReportDataInquiryAsync
        // see no data.
        compositeMessage.LicenseOutput.Data = compositeMessage.ExecutionStatus == BrokerExecutionStatus.Failed ? "" : compositeMessage.LicenseOutput.Data;
        
        var agentAlert = new CloudBrokerAgentAlertMessage<SAASAgentAlert>
        {
            BrokerId = brokerid,
            IsOffline =  server.IsOfflineServer,
            ServerLocalTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            ServerUtcTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            MsgId = -1,
            Alert = new SAASAgentAlert(),
            Timezone = TimeZoneInfo.Utc.Id,
            Source = BrokerSource.Saas,
            AlertActionType = nameof(SAASAgentAlert)
        };
        
        // On failure the alert quotes StatusDescription, which is the raw server status string.
        if (compositeMessage.ExecutionStatus == BrokerExecutionStatus.Failed)
        {
            agentAlert = new CloudBrokerAgentAlertMessage<SAASAgentAlert>
            {
                BrokerId = brokerid,
                IsOffline =  server.IsOfflineServer,
                ServerLocalTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
                ServerUtcTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
                MsgId = -1,
                Alert = new SAASAgentAlert()
                {
                    BrokerId = brokerid,
                    HostName = serverInfo.ServerHost,
                    Source = BrokerSource.Saas,
                    Service = serverInfo.OutputFormat.GetDescriptionOrValue(),
                    TenantId = brokerid,
                    Message = $"{credential.PluginType.GetPluginName()} ({serverInfo.ServerHost}) has failed due to '{compositeMessage.StatusDescription}'. Please check the SAAS Agent on hostname '{hostName}'.",
                    ServiceType = credential.PluginType.GetPluginName()
                },
                Timezone = TimeZoneInfo.Utc.Id,
                Source = BrokerSource.Saas,
                AlertActionType = nameof(SAASAgentAlert)
            };
        }
        
        // The LAC envelope is built last, from the worker's LAC data and the same server.
        var lacMessage = GetLACMessage(lacData,credential,server);
        
        return (compositeMessage,lacMessage, agentAlert);

    }
    
    /// <summary>
    /// Scanner-worker path without LAC, through IPluginLicScannerWorker. AccountUrl is not read,
    /// and SSO is not passed to the worker.
    /// </summary>
    private async Task<(CloudBrokerAgentCompositeMessage,CloudBrokerAgentAlertMessage<SAASAgentAlert>)> GetBrokerCompositeMessageAsync(CredentialsConvertedDto credential, CancellationToken cancellationToken)
    {
        var brokerid = Environment.GetEnvironmentVariable("CloudBrokerAgentId")!.ToString();
        
        var hostName = Dns.GetHostName().ToLowerInvariant() ?? throw new NotFoundException("No Host Name found");
        var pluginLicWorker = _serviceProvider.GetRequiredService<IPluginLicScannerWorker>();
        ProtectCredentialsDto? protectCredentialsDto = null;
        
        if (credential.IsProtectedCredentialStore && credential.Plugin.IsExternalUserDataApplicable())
        {
            protectCredentialsDto = await GetProtectedDataAsync(credential.CredentialId);
        }
        var server = protectCredentialsDto != null
            ? !string.IsNullOrEmpty(protectCredentialsDto.UserName) && !string.IsNullOrEmpty(protectCredentialsDto.Password)
                ? await pluginLicWorker.GetServerLicenseDataAsync(credential,protectCredentialsDto.UserName, 
                    Encryption.SafeDecrypt(protectCredentialsDto.Password))
                : await pluginLicWorker.GetServerLicenseDataAsync(credential,"", "")
            : await pluginLicWorker.GetServerLicenseDataAsync(credential,"", "");
        
        await _pluginSyncStatusWorker.SetStatusByServerStatusAsync(credential.CredentialId, server.ServerStatus, null, cancellationToken);
        // The same case-sensitive "ok" check decides both validation and the Success or Failed
        // status set below.
        if (server.ServerStatus.Equals("ok", StringComparison.Ordinal))
        {
            await ValidateServerAsync(server);    
        }
        
        var brokerRequestDetail = new BrokerRequestDetails()
        {
            CommandKey = BrokerCommands.SetAllData,
            Data = server.ToString(),
            ExecutionLocalDate = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            ReadInterval = JobDetails.GetIntervalSecond(credential.SampleRateOptions)
        };
            
        var serverInfo = _mapper.Map<BrokerServerInfo>(server);
        serverInfo.IsReadLicFile = false;
        serverInfo.HostSynonyms = new List<string>(1){serverInfo.ServerHost+ "-" + brokerid};
        serverInfo.ServerHost = serverInfo.ServerHost+ "-" + brokerid;
        var compositeMessage = new CloudBrokerAgentCompositeMessage()
        {
            BrokerId = brokerid,
            IsOffline =  server.IsOfflineServer,
            ServerLocalTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            ServerUtcTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            MsgId = -1,
            LicenseOutput = brokerRequestDetail,
            ExecutionStatus =  server.ServerStatus.Equals("ok", StringComparison.Ordinal) ? BrokerExecutionStatus.Success : BrokerExecutionStatus.Failed,
            StatusDescription = server.ServerStatus.Equals("ok", StringComparison.Ordinal) ? null : server.ServerStatus,
            ServerInfo = serverInfo,
            MachineName = hostName,
            Timezone = TimeZoneInfo.Utc.Id,
            Source = BrokerSource.Saas
        };

        var agentAlert = new CloudBrokerAgentAlertMessage<SAASAgentAlert>
        {
            BrokerId = brokerid,
            IsOffline =  server.IsOfflineServer,
            ServerLocalTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            ServerUtcTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            MsgId = -1,
            Alert = new SAASAgentAlert(),
            Timezone = TimeZoneInfo.Utc.Id,
            Source = BrokerSource.Saas,
            AlertActionType = nameof(SAASAgentAlert)
        };
        
        // The failure alert takes its text from StatusDescription. On success the placeholder
        // alert with no Message is returned.
        if (compositeMessage.ExecutionStatus == BrokerExecutionStatus.Failed)
        {
            agentAlert = new CloudBrokerAgentAlertMessage<SAASAgentAlert>
            {
                BrokerId = brokerid,
                IsOffline =  server.IsOfflineServer,
                ServerLocalTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
                ServerUtcTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
                MsgId = -1,
                Alert = new SAASAgentAlert()
                {
                    BrokerId = brokerid,
                    HostName = serverInfo.ServerHost,
                    Source = BrokerSource.Saas,
                    Service = serverInfo.OutputFormat.GetDescriptionOrValue(),
                    TenantId = brokerid,
                    Message = $"{credential.PluginType.GetPluginName()} ({serverInfo.ServerHost}) has failed due to '{compositeMessage.StatusDescription}'. Please check the SAAS Agent on hostname '{hostName}'.",
                    ServiceType = credential.PluginType.GetPluginName()
                },
                Timezone = TimeZoneInfo.Utc.Id,
                Source = BrokerSource.Saas,
                AlertActionType = nameof(SAASAgentAlert)
            };
        }
        return (compositeMessage,agentAlert);

    }
    
    /// <summary>
    /// Converts the current UTC time into the system zone found by the given zone's id. An id
    /// unknown on this machine makes FindSystemTimeZoneById throw.
    /// </summary>
    private static DateTime GetDateTimeByTimeZone(TimeZoneInfo timeZoneInfo)
    {
        var timeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneInfo.Id);
        return TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZone);
    }
    
    /// <summary>
    /// Custom analysis path without LAC or usage data. The plugin produces the result itself, and
    /// the server object serves only for mapping and status.
    /// </summary>
    private async Task<(CloudBrokerAgentCompositeMessage,CloudBrokerAgentAlertMessage<SAASAgentAlert>)> GetBrokerCompositeMessageFromCustomAnalysisDataAsync(CredentialsConvertedDto credential,CancellationToken cancellationToken)
    {
        var brokerid = Environment.GetEnvironmentVariable("CloudBrokerAgentId")!.ToString();
        
        CustomAnalysisResult? customAnalysisResult = null;
        var hostName = Dns.GetHostName().ToLowerInvariant() ?? throw new NotFoundException("No Host Name found");
        var server = await credential.Plugin.GetServerAsync();

        ProtectCredentialsDto? protectCredentialsDto = null;
        if (credential.IsProtectedCredentialStore && credential.Plugin.IsExternalUserDataApplicable())
        {
            protectCredentialsDto = await GetProtectedDataAsync(credential.CredentialId);
        }
        
        // With complete stored credentials, the password is decrypted and SSO is passed. Otherwise
        // empty strings replace user name, password and SSO; the whitelist is sent in every case.
        if (protectCredentialsDto != null)
        {
            customAnalysisResult = !string.IsNullOrEmpty(protectCredentialsDto.UserName) && !string.IsNullOrEmpty(protectCredentialsDto.Password)
                ? await credential.Plugin.GetCustomAnalysisDataAsync(false,protectCredentialsDto.UserName, Encryption.SafeDecrypt(protectCredentialsDto.Password), credential.SSO, GetWhiteListData(credential.CredentialId))
                : await credential.Plugin.GetCustomAnalysisDataAsync(false,string.Empty, string.Empty, string.Empty, GetWhiteListData(credential.CredentialId));
        }
        else
        {
            customAnalysisResult = await credential.Plugin.GetCustomAnalysisDataAsync(false,string.Empty, string.Empty, string.Empty, GetWhiteListData(credential.CredentialId));
        }

        await _pluginSyncStatusWorker.SetStatusByServerStatusAsync(credential.CredentialId, server.ServerStatus, null, cancellationToken);
        var serverInfo = _mapper.Map<BrokerServerInfo>(server);
        //To fix the output format and server host issue because of new data service
        if (credential.PluginType == PluginType.CloudLicenseDataService)
        {
            serverInfo.OutputFormat = BrokerOutPutFormat.HTML;
        }

        serverInfo.HostSynonyms = new List<string>(1){serverInfo.ServerHost+ "-" + brokerid};
        serverInfo.ServerHost = serverInfo.ServerHost+ "-" + brokerid;
        var brokerRequestDetail = new BrokerRequestDetails()
        {
            CommandKey = BrokerCommands.SetAllData,
            Data = customAnalysisResult.Result,
            ExecutionLocalDate = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            ReadInterval = JobDetails.GetIntervalSecond(credential.SampleRateOptions)
        };
            
        var compositeMessage = new CloudBrokerAgentCompositeMessage()
        {
            BrokerId = brokerid,
            IsOffline =  server.IsOfflineServer,
            ServerLocalTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            MsgId = -1,
            LicenseOutput = brokerRequestDetail,
            ServerInfo = serverInfo,
            MachineName = hostName,
            Timezone = TimeZoneInfo.Utc.Id,
            Source = BrokerSource.Saas
        };

        var agentAlert = new CloudBrokerAgentAlertMessage<SAASAgentAlert>
        {
            BrokerId = brokerid,
            IsOffline =  server.IsOfflineServer,
            ServerLocalTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            ServerUtcTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            MsgId = -1,
            Alert = new SAASAgentAlert(),
            Timezone = TimeZoneInfo.Utc.Id,
            Source = BrokerSource.Saas,
            AlertActionType = nameof(SAASAgentAlert)
        };
        
        // Success records SyncCompletedMessage. Failure records the error status and Result, and
        // builds the alert; LicenseOutput.Data still holds the Result in this builder.
        if (customAnalysisResult.IsSuccessful)
        {
            await _pluginSyncStatusWorker.SetStatusByServerStatusAsync(credential.CredentialId, server.ServerStatus, SyncCompletedMessage, cancellationToken);
            compositeMessage.ExecutionStatus = BrokerExecutionStatus.Success;
        }
        else
        {
            await _pluginSyncStatusWorker.SetStatusByServerStatusAsync(credential.CredentialId, ServerStatusError, customAnalysisResult.Result, cancellationToken);
            compositeMessage.ExecutionStatus = BrokerExecutionStatus.Failed;
            compositeMessage.StatusDescription = customAnalysisResult.Result;
            agentAlert = new CloudBrokerAgentAlertMessage<SAASAgentAlert>
            {
                BrokerId = brokerid,
                IsOffline =  server.IsOfflineServer,
                ServerLocalTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
                ServerUtcTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
                MsgId = -1,
                Alert = new SAASAgentAlert()
                {
                    BrokerId = brokerid,
                    HostName = serverInfo.ServerHost,
                    Source = BrokerSource.Saas,
                    Service = serverInfo.OutputFormat.GetDescriptionOrValue(),
                    TenantId = brokerid,
                    Message = $"{credential.PluginType.GetPluginName()} ({serverInfo.ServerHost}) has failed due to '{customAnalysisResult.Result}'. Please check the SAAS Agent on hostname '{hostName}'.",
                    ServiceType = credential.PluginType.GetPluginName()
                },
                Timezone = TimeZoneInfo.Utc.Id,
                Source = BrokerSource.Saas,
                AlertActionType = nameof(SAASAgentAlert)
            };
        }
        
        
        return (compositeMessage, agentAlert);

    }
    
    /// <summary>
    /// Custom analysis path with a usage report but no LAC: Item1 is the analysis result and Item2
    /// the usage text. The usage message's status comes only from whether Item2 is empty, and the
    /// sync status is not touched for usage here.
    /// </summary>
    private async Task<(CloudBrokerAgentCompositeMessage,BrokerUsageReportMessage?,CloudBrokerAgentAlertMessage<SAASAgentAlert>)> 
        GetBrokerCompositeMessageWithUsageReportFromCustomAnalysisDataAsync(CredentialsConvertedDto credential, CancellationToken cancellationToken)
    {
        var brokerid = Environment.GetEnvironmentVariable("CloudBrokerAgentId")!.ToString();
        var hostName = Dns.GetHostName().ToLowerInvariant() ?? throw new NotFoundException("No Host Name found");
        var server = await credential.Plugin.GetServerAsync();
        ProtectCredentialsDto? protectCredentialsDto = null;
        if (credential.IsProtectedCredentialStore && credential.Plugin.IsExternalUserDataApplicable())
        {
            protectCredentialsDto = await GetProtectedDataAsync(credential.CredentialId);
        }
        // The same credential choice as the other custom analysis builders, with SSO forwarded
        // only when both stored values are present.
        var customAnalysisResultWithUsageReport = protectCredentialsDto != null
            ? !string.IsNullOrEmpty(protectCredentialsDto.UserName) && !string.IsNullOrEmpty(protectCredentialsDto.Password)
                ? await credential.Plugin.GetCustomAnalysisUsageReportDataAsync(false,protectCredentialsDto.UserName, Encryption.SafeDecrypt(protectCredentialsDto.Password), credential.SSO, GetWhiteListData(credential.CredentialId))
                : await credential.Plugin.GetCustomAnalysisUsageReportDataAsync(false,string.Empty, string.Empty, string.Empty, GetWhiteListData(credential.CredentialId))
            : await credential.Plugin.GetCustomAnalysisUsageReportDataAsync(false,string.Empty, string.Empty, string.Empty, GetWhiteListData(credential.CredentialId));
        var customAnalysisResult = customAnalysisResultWithUsageReport.Item1;
        await _pluginSyncStatusWorker.SetStatusByServerStatusAsync(credential.CredentialId, server.ServerStatus, null, cancellationToken);
        var serverInfo = _mapper.Map<BrokerServerInfo>(server);
        //To fix the output format and server host issue because of new data service
        if (credential.PluginType == PluginType.CloudLicenseDataService)
        {
            serverInfo.OutputFormat = BrokerOutPutFormat.HTML;
        }

        serverInfo.HostSynonyms = new List<string>(1){serverInfo.ServerHost+ "-" + brokerid};
        serverInfo.ServerHost = serverInfo.ServerHost+ "-" + brokerid;
        var brokerRequestDetail = new BrokerRequestDetails()
        {
            CommandKey = BrokerCommands.SetAllData,
            Data = customAnalysisResult.Result,
            ExecutionLocalDate = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            ReadInterval = JobDetails.GetIntervalSecond(credential.SampleRateOptions)
        };
            
        var compositeMessage = new CloudBrokerAgentCompositeMessage()
        {
            BrokerId = brokerid,
            IsOffline =  server.IsOfflineServer,
            ServerLocalTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            MsgId = -1,
            LicenseOutput = brokerRequestDetail,
            ServerInfo = serverInfo,
            MachineName = hostName,
            Timezone = TimeZoneInfo.Utc.Id,
            Source = BrokerSource.Saas
        };

        var agentAlert = new CloudBrokerAgentAlertMessage<SAASAgentAlert>
        {
            BrokerId = brokerid,
            IsOffline =  server.IsOfflineServer,
            ServerLocalTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            ServerUtcTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            MsgId = -1,
            Alert = new SAASAgentAlert(),
            Timezone = TimeZoneInfo.Utc.Id,
            Source = BrokerSource.Saas,
            AlertActionType = nameof(SAASAgentAlert)
        };

        // No later step changes this message. The status set here from the emptiness of Item2 is
        // what ReportDataInquiryAsync receives.
        BrokerUsageReportMessage? brokerUsageReportMessage = new BrokerUsageReportMessage()
        {
            BrokerId = brokerid,
            IsOffline =  server.IsOfflineServer,
            ServerLocalTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
            MsgId = -1,
            Data = customAnalysisResultWithUsageReport.Item2,
            ServerInfo = serverInfo,
            MachineName = hostName,
            Timezone = TimeZoneInfo.Utc.Id,
            Source = BrokerSource.Saas,
            ExecutionStatus = string.IsNullOrEmpty(customAnalysisResultWithUsageReport.Item2) ? BrokerExecutionStatus.Failed : BrokerExecutionStatus.Success, 
            ServerUtcTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime()
        };
        
        // Success or failure here depends only on the analysis result, not on the usage report.
        if (customAnalysisResult.IsSuccessful)
        {
            await _pluginSyncStatusWorker.SetStatusByServerStatusAsync(credential.CredentialId, server.ServerStatus, SyncCompletedMessage, cancellationToken);
            compositeMessage.ExecutionStatus = BrokerExecutionStatus.Success; 
        }
        else
        {
            await _pluginSyncStatusWorker.SetStatusByServerStatusAsync(credential.CredentialId, ServerStatusError, customAnalysisResult.Result, cancellationToken);
            compositeMessage.ExecutionStatus = BrokerExecutionStatus.Failed;
            compositeMessage.StatusDescription = customAnalysisResult.Result;
            agentAlert = new CloudBrokerAgentAlertMessage<SAASAgentAlert>
            {
                BrokerId = brokerid,
                IsOffline =  server.IsOfflineServer,
                ServerLocalTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
                ServerUtcTime = server.RequestTimeUtc.GetUnixTimeStampToUtcTime(),
                MsgId = -1,
                Alert = new SAASAgentAlert()
                {
                    BrokerId = brokerid,
                    HostName = serverInfo.ServerHost,
                    Source = BrokerSource.Saas,
                    Service = serverInfo.OutputFormat.GetDescriptionOrValue(),
                    TenantId = brokerid,
                    Message = $"{credential.PluginType.GetPluginName()} ({serverInfo.ServerHost}) has failed due to '{customAnalysisResult.Result}'. Please check the SAAS Agent on hostname '{hostName}'.",
                    ServiceType = credential.PluginType.GetPluginName()
                },
                Timezone = TimeZoneInfo.Utc.Id,
                Source = BrokerSource.Saas,
                AlertActionType = nameof(SAASAgentAlert)
            };
        }
        
        
        return (compositeMessage, brokerUsageReportMessage, agentAlert);

    }
    
    /// <summary>
    /// Runs the injected FluentValidation validator on a server whose status was "ok". On failure
    /// the exception message is "Plugin " plus the server's plugin name, with the validation errors
    /// appended. The exception is logged together with the server and then thrown to the calling
    /// builder.
    /// </summary>
    private async Task ValidateServerAsync(Server server)
    {
        var serverValidation =await _serverValidator.ValidateAsync(server);
        if (!serverValidation.IsValid)
        {
            var failedValidationException = new FluentValidation.ValidationException("Plugin " + server.PluginName, serverValidation.Errors, true);
            _logger.LogError(failedValidationException, "ValidateServerAsync error for server details '{Server}'.", server);
            throw failedValidationException;
        }
    }
}
