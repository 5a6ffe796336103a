/*
 * Fetches and processes broker commands. Handle first asks the commands worker to pull commands
 * from the brokers, then reads the persisted new commands and routes each one by its request
 * command name to either LAC rule deployment or SaaS agent update. Both paths mark the command
 * InProgress and persist it before doing any work, then persist its final send status and result
 * status. The update path builds its reply in the deploy-rules response shape, wraps it with
 * BuildCloudResponse, and persists and sends it through FinalizeAndSendCommandAsync. Paths that
 * succeed then schedule a one-time inquiry job, delayed by the configured publish delay in
 * seconds.
 */
using System.Globalization;
using System.Text.Json;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using BravaTia.BrokerClient.Models.CloudBrokerAgent.Command.Response;
using BravaTia.BrokerClient.Models.Enums;
using BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommand;
using BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommandResponse;
using BravaTia.BrokerClient.Models.NewBrokerCommand.Response;
using BravaTia.CloudBrokerAgent.Application.Common.Exceptions;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Jobs;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.SaaSAgentUpdater.UploadSaaSAgentMsiUpdater;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.CallBrokerCommand;

public class CallBrokerHandler : IRequestHandler<CallBrokerCommand>
{
    /// <summary>
    /// Not readonly, but it is only assigned in the constructor. It dispatches the MSI upload
    /// command in the update path.
    /// </summary>
    private IMediator Mediator;
    private readonly IPersistorService _persistorService;
    private readonly ICommandsWorker _commandsWorker;
    private readonly IServiceRequestSettings _serviceRequest;
    private readonly IPluginsAllocationExternalWorker _pluginsAllocationExternalWorker;
    private readonly ILogger<CallBrokerHandler> _logger;
    private readonly IPluginScanDataInquiryJob _pluginScanDataInquiryJob;
    private readonly PluginsSettings _pluginsSettings;

    public CallBrokerHandler(IPersistorService persistorService,
        IServiceRequestSettings serviceRequestSettings,
        ICommandsWorker commandsWorker,
        IPluginsAllocationExternalWorker pluginsAllocationExternalWorker,
        ILogger<CallBrokerHandler> logger,
        IPluginScanDataInquiryJob pluginScanDataInquiryJob,
        IMediator mediator,
        IOptions<PluginsSettings> pluginsSettings)
    {
        this.Mediator = mediator;
        _persistorService = persistorService;
        _commandsWorker = commandsWorker;
        _serviceRequest = serviceRequestSettings;
        _pluginsAllocationExternalWorker = pluginsAllocationExternalWorker;
        _logger = logger;
        _pluginScanDataInquiryJob = pluginScanDataInquiryJob;
        // The options value is read once here, so the publish delay is fixed for the life of this
        // handler.
        _pluginsSettings = pluginsSettings.Value;
    }

    public async Task Handle(CallBrokerCommand request, CancellationToken cancellationToken)
    {
        try
        {
            // This must run before GetAllNewCommands so that commands just fetched from the
            // brokers can be processed in the same call.
            await _commandsWorker.GetBrokersCommands(cancellationToken);

            var protectCommands = _persistorService.GetAllNewCommands();

            foreach (var command in protectCommands)
            {
                // The match is an exact, case-sensitive comparison against the full type name. A
                // command that matches neither name is skipped and left as stored.
                if (command.Request.CommandName == "BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommand.DeployLacRulesCommand")
                {
                    await DeployLacRuleCommand(command, cancellationToken);
                }
                if ( command.Request.CommandName == "Update_SaaSAgent_Command" ) 
                {
                    await ProcessUpdateSaaSAgentCommand(command, cancellationToken);
                }
            }
        }
        catch (Exception e)
        {
            // Only the message is carried over, not the original exception type or stack trace.
            // Because of this rethrow, an exception from a deploy command ends the loop, and later
            // commands are not processed in this call.
            throw new BrokerCommandRequestException(e.Message);
        }
    }

    private async Task ProcessUpdateSaaSAgentCommand(Command command, CancellationToken cancellationToken)
    {
        try
        {
            // The InProgress status is persisted before the upload, so the stored record shows the
            // command as in progress while the upload runs.
            command.SendStatus = ExecutionStatus.InProgress;

            _persistorService.UpdateCommandById(command.Id, command);

            // The receiver id from the command is passed to the upload command. Any exception from
            // the upload goes to the catch block below, which sends an error reply instead.
            await Mediator.Send(new UploadSaaSAgentMsiUpdaterCommand(command.ReceiverId), cancellationToken);

            // The reply reuses the deploy-rules response type. It carries the command's own id in
            // invariant-culture text and one fixed server entry.
            DeployLacRulesCommandResponse response = new DeployLacRulesCommandResponse()
            {
                Id = Convert.ToString(command.Id, CultureInfo.InvariantCulture),
                Vendor = command.Vendor,
                Servers = new List<ServerResponse>(1)
                {
                    new ServerResponse()
                    {
                        Port = 443,
                        ServerName = ""
                    }
                },
                Message = "Update SaaS Agent MSI success",
                Status = BrokerCommandResultStatus.Success
            };

            var cloudResponse = BuildCloudResponse(command, response);
            // A null error message keeps the command's existing Message.
            await FinalizeAndSendCommandAsync(command, cloudResponse, ExecutionStatus.Completed, BrokerCommandResultStatus.Success, null, cancellationToken);

            // Schedule a one-time puppeteer job for the updated saas agent job and publish
            await _pluginScanDataInquiryJob.ScheduleOneTimeJobUpdateSaaSAgentAsync(TimeSpan.FromSeconds(_pluginsSettings.PuppeteerOptions.PublishDelay));
        }
        catch (Exception ex)
        {
            // On failure, a reply with the same shape but an Error status is persisted and sent,
            // so the outcome is always reported.
            _logger.LogError("Failed to update SaaS Agent: {Message}", ex.Message);
            
            DeployLacRulesCommandResponse response = new DeployLacRulesCommandResponse()
            {
                Id = Convert.ToString(command.Id, CultureInfo.InvariantCulture),
                Vendor = command.Vendor,
                Servers = new List<ServerResponse>(1)
                {
                    new ServerResponse()
                    {
                        Port = 443,
                        ServerName = ""
                    }
                },
                Message = $"Failed to update SaaS Agent: {ex.Message}",
                Status = BrokerCommandResultStatus.Error
            };

            var cloudResponse = BuildCloudResponse(command, response);
            // Here the exception message is stored in command.Message, and the send status is
            // Failed.
            await FinalizeAndSendCommandAsync(command, cloudResponse, ExecutionStatus.Failed, BrokerCommandResultStatus.Error, ex.Message, cancellationToken);
        }
    }

    private async Task DeployLacRuleCommand(Command command, CancellationToken cancellationToken)
    {

        command.SendStatus = ExecutionStatus.InProgress;

        _persistorService.UpdateCommandById(command.Id, command);

        // The stored plugin value is cast directly to PluginType. No range check is done.
        var pluginType = (PluginType)command.PluginType;

        // A null or empty credential set sends the command down the error branch below.
        var cred = _persistorService.GetCredentialsByPlugin(pluginType);

        // System.Text.Json returns null only for a literal JSON null. A malformed payload throws,
        // and the exception reaches the catch block in Handle.
        DeployLacRulesCommand? deployLacMessage =
            JsonSerializer.Deserialize<DeployLacRulesCommand>(command.Request.CommandData);

        var userData = command.Request.UserData;

        if (deployLacMessage != null)
        {
            DeployLacRulesCommandResponse response;

            if (cred == null || !cred.Any())
            {

                response = new DeployLacRulesCommandResponse()
                {
                    Id = deployLacMessage.Id,
                    Vendor = deployLacMessage.Vendor,
                    Servers = new List<ServerResponse>(1)
                    {
                        new ServerResponse()
                        {
                            // The error reply echoes the port and name of the first requested
                            // server.
                            Port = deployLacMessage.Servers.FirstOrDefault().Port,
                            ServerName = deployLacMessage.Servers.FirstOrDefault().ServerName
                        }
                    },
                    Message = "No Credentials found for the Plugin",
                    Status = BrokerCommandResultStatus.Error
                };

                // This reply is built by hand with the literal status "ERROR", not through
                // BuildCloudResponse. In this branch it is only persisted and not passed to
                // SendResponseCommand.
                var cloudAgentResponse = new CloudBrokerAgentCommandResponse()
                {
                    Message = response.Message,
                    Status = "ERROR",
                    CommandData = command.Request.CommandData,
                    CommandResponse = JsonSerializer.Serialize(response),
                    BrokerId = command.Request.BrokerId,
                    CommandKey = command.Request.CommandKey,
                    GeneratedId = command.Request.GeneratedId,
                    CommandName = command.Request.CommandName,
                    HostName = command.Request.HostName,
                    Id = command.Request.Id,
                    PlugInType = command.Request.PlugInType
                };

                command.Response = cloudAgentResponse;
                command.SendStatus = ExecutionStatus.Completed;
                command.Status = BrokerCommandResultStatus.Error;

                _persistorService.UpdateCommandById(command.Id, command);

            }
            else
            {
                // The worker does the deployment and returns the command to send back. Its result,
                // not the local command object, is what gets sent.
                var deployCommand = await _pluginsAllocationExternalWorker.ProcessDeployCommand(deployLacMessage,
                    command, pluginType, _serviceRequest.Name, userData, cancellationToken);

                await _commandsWorker.SendResponseCommand(deployCommand, cancellationToken);

                // The one-time inquiry job is tied to the first credential's Id and the service
                // name.
                await _pluginScanDataInquiryJob.ScheduleOneTimeJobAsync(cred.FirstOrDefault().Id, _serviceRequest.Name, TimeSpan.FromSeconds(_pluginsSettings.PuppeteerOptions.PublishDelay));


                // Only the send status is updated here. The result status is left as the worker
                // and the earlier code set it.
                command.SendStatus = ExecutionStatus.Completed;

                _persistorService.UpdateCommandById(command.Id, command);
            }

        }
        else
        {
            _logger.LogInformation("Process Deploy Command not done as getting serilize error for command id '{Id}' and '{PluginType}'.", command.Id, pluginType);

            // A command that cannot be deserialized is marked Failed with an Error result and
            // persisted, but no response is sent for it.
            command.SendStatus = ExecutionStatus.Failed;
            command.Status = BrokerCommandResultStatus.Error;

            _persistorService.UpdateCommandById(command.Id, command);
        }
    }

    /// <summary>
    /// Copies the identifying fields of the original request into the reply and stores the response
    /// as JSON in CommandResponse. A null message becomes an empty string, and the status is the
    /// enum's name.
    /// </summary>
    private static CloudBrokerAgentCommandResponse BuildCloudResponse(Command command, DeployLacRulesCommandResponse response)
    {
        return new CloudBrokerAgentCommandResponse()
        {
            Message = response.Message ?? string.Empty,
            Status = response.Status.ToString(),
            CommandData = command.Request.CommandData,
            CommandResponse = JsonSerializer.Serialize(response),
            BrokerId = command.Request.BrokerId,
            CommandKey = command.Request.CommandKey,
            GeneratedId = command.Request.GeneratedId,
            CommandName = command.Request.CommandName,
            HostName = command.Request.HostName,
            Id = command.Request.Id,
            PlugInType = command.Request.PlugInType
        };
    }

    private async Task FinalizeAndSendCommandAsync(
                Command command,
                CloudBrokerAgentCommandResponse cloudResponse,
                ExecutionStatus executionStatus,
                BrokerCommandResultStatus resultStatus,
                string? errorMessage,
                CancellationToken cancellationToken)
    {
        // The command is persisted before it is sent, so the stored record already holds the final
        // status and response when SendResponseCommand runs.
        command.Response = cloudResponse;
        command.SendStatus = executionStatus;
        command.Status = resultStatus;
        command.Message = errorMessage ?? command.Message;

        _persistorService.UpdateCommandById(command.Id, command);
        await _commandsWorker.SendResponseCommand(command, cancellationToken);
    }
}
