/*
 * Processes every new broker command loaded from persistence and dispatches it by its exact
 * CommandName string. There are two cases: LAC rule deployment and SaaS agent update. Any other
 * name is skipped without changes. A handled command is marked Processing and saved first. It is
 * then given a final SendStatus and Status, saved again, and answered through the commands worker.
 * After successful work, a one-time scan-data job is scheduled with a delay of
 * PuppeteerOptions.PublishDelay seconds. Any exception that escapes a dispatch ends the loop, so
 * later commands in the batch wait for the next call.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using BravaTia.BrokerClient.Models.CloudBrokerAgent.Command.Response;
using BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommand;
using BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommandResponse;
using BravaTia.CloudBrokerAgent.Application.Common.Exceptions;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Jobs;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.SaaSAgentUpdater.UploadSaaSAgentMsiUpdater;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings;
using PluginType = BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums.PluginType;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommand;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using BrokerCommandResultStatus = BravaTia.BrokerClient.Models.Enums.BrokerCommandResultStatus;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.ProcessBrokerCommand;

public class ProcessBrokerHandler(
    IPersistorService persistorService,
    IServiceRequestSettings serviceRequestSettings,
    ICommandsWorker commandsWorker,
    IPluginsAllocationExternalWorker pluginsAllocationExternalWorker,
    ILogger<ProcessBrokerHandler> logger,
    IPluginScanDataInquiryJob pluginScanDataInquiryJob,
    IOptions<PluginsSettings> pluginsSettings, IMediator mediator)
    : IRequestHandler<ProcessBrokerCommand>
{
    private readonly IPersistorService _persistorService = persistorService;
    private readonly ICommandsWorker _commandsWorker = commandsWorker;
    private readonly IServiceRequestSettings _serviceRequest = serviceRequestSettings;
    private readonly IPluginsAllocationExternalWorker _pluginsAllocationExternalWorker = pluginsAllocationExternalWorker;
    private readonly ILogger<ProcessBrokerHandler> _logger = logger;
    private readonly IPluginScanDataInquiryJob _pluginScanDataInquiryJob = pluginScanDataInquiryJob;
    /// <summary>
    /// The options value is read once, at construction. Its PublishDelay is used, in seconds, for
    /// both kinds of scheduled job.
    /// </summary>
    private readonly PluginsSettings _pluginsSettings = pluginsSettings.Value;
    public async Task Handle(ProcessBrokerCommand request, CancellationToken cancellationToken)
    {
        try
        {
            var newCommands = _persistorService.GetAllNewCommands();
            foreach (var command in newCommands)
            {
                // These are two independent exact-match checks. A name that matches neither leaves
                // the command untouched and still new in storage.
                if (command.Request.CommandName == "BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommand.DeployLacRulesCommand")
                {
                    await DeployLacRuleCommand(command, cancellationToken);
                }
                if(command.Request.CommandName == "Update_SaaSAgent_Command")
                {
                    await ProcessUpdateSaaSAgentCommand(command, cancellationToken);
                }
            }
        }
        catch (Exception ex)
        {
            // Only the message is kept. The original exception type and stack trace are not
            // carried into BrokerCommandRequestException.
            throw new BrokerCommandRequestException(ex.Message);
        }
    }

    /// <summary>
    /// Runs the MSI update for command.ReceiverId through the mediator and always tries to answer.
    /// Success and failure build the same response shape: one server entry on port 443 with an
    /// empty name, differing only in message and status.
    /// </summary>
    private async Task ProcessUpdateSaaSAgentCommand(Command command, CancellationToken cancellationToken)
    {
        try
        {
            // Processing is saved before the update starts. If a later step throws, the catch
            // block overwrites it with Failed.
            command.SendStatus = ExecutionStatus.Processing;
            _persistorService.UpdateCommandById(command.Id, command);
            await mediator.Send(new UploadSaaSAgentMsiUpdaterCommand(command.ReceiverId), cancellationToken);
            var response = new DeployLacRulesCommandResponse()
            {
                Id = Convert.ToString(command.Id, CultureInfo.InvariantCulture),
                Vendor = command.Vendor,
                Servers = new List<BravaTia.BrokerClient.Models.NewBrokerCommand.Response.ServerResponse>(1)
                {
                    new BravaTia.BrokerClient.Models.NewBrokerCommand.Response.ServerResponse { Port = 443, ServerName = "" }
                },
                Message = "Update SaaS Agent MSI success",
                Status = BravaTia.BrokerClient.Models.Enums.BrokerCommandResultStatus.SUCCESS
            };
            var cloudResponse = BuildCloudResponse(command, response);
            await FinalizeAndSendCommandAsync(command, cloudResponse, ExecutionStatus.Succeeded, BravaTia.BrokerClient.Models.Enums.BrokerCommandResultStatus.SUCCESS, null, cancellationToken);
            // Scheduling runs after the success reply has been sent. If it throws, the catch block
            // still runs and sends a second response, with ERROR, for the same command.
            await _pluginScanDataInquiryJob.ScheduleOneTimeJobUpdateSaaSAgentAsync(TimeSpan.FromSeconds(_pluginsSettings.PuppeteerOptions.PublishDelay));
        }
        catch (Exception e)
        {
            _logger.LogError("Failed to update SaaS Agent: {Message}", e.Message);
            var response = new DeployLacRulesCommandResponse()
            {
                Id = Convert.ToString(command.Id, CultureInfo.InvariantCulture),
                Vendor = command.Vendor,
                Servers = new List<BravaTia.BrokerClient.Models.NewBrokerCommand.Response.ServerResponse>(1)
                {
                    new BravaTia.BrokerClient.Models.NewBrokerCommand.Response.ServerResponse { Port = 443, ServerName = "" }
                },
                Message = "Failed to update SaaS Agent: " + e.Message,
                Status = BravaTia.BrokerClient.Models.Enums.BrokerCommandResultStatus.ERROR
            };
            var cloudResponse = BuildCloudResponse(command, response);
            // The exception text is passed as errorMessage, so FinalizeAndSendCommandAsync
            // replaces command.Message with it.
            await FinalizeAndSendCommandAsync(command, cloudResponse, ExecutionStatus.Failed, BravaTia.BrokerClient.Models.Enums.BrokerCommandResultStatus.ERROR, e.Message, cancellationToken);
        }
    }

    /// <summary>
    /// Deserializes CommandData into a DeployLacRulesCommand. When the plugin has credentials,
    /// deployment is handed to the allocation worker; otherwise an error reply is built and sent
    /// here.
    /// </summary>
    private async Task DeployLacRuleCommand(Command command, CancellationToken cancellationToken)
    {
        command.SendStatus = ExecutionStatus.Processing;
        _persistorService.UpdateCommandById(command.Id, command);
        // The stored plugin type number is cast to the plugin enum. That value drives both the
        // credential lookup and the deploy call.
        var thisPlugin = (PluginType)command.PluginType;
        var cred = _persistorService.GetCredentialsByPlugin(thisPlugin);
        // Invalid JSON throws a JsonException, which reaches Handle and is wrapped there. The JSON
        // literal null yields null and takes the else branch.
        var deployLacRulesCommand = JsonSerializer.Deserialize<DeployLacRulesCommand>(command.Request.CommandData);
        var userData = command.Request.UserData;
        if (deployLacRulesCommand != null)
        {
            // A null credential list and an empty one are treated the same way: the command is
            // answered with "No Credentials found for the Plugin".
            if (cred == null || !cred.Any())
            {
                var response = new DeployLacRulesCommandResponse()
                {
                    Id = deployLacRulesCommand.Id,
                    Vendor = deployLacRulesCommand.Vendor,
                    Servers = new List<BravaTia.BrokerClient.Models.NewBrokerCommand.Response.ServerResponse>(1)
                    {
                        new BravaTia.BrokerClient.Models.NewBrokerCommand.Response.ServerResponse
                        {
                            // The first server's port and name are copied into the reply. An empty
                            // Servers list makes this dereference throw, and Handle then wraps the
                            // exception.
                            Port = deployLacRulesCommand.Servers.FirstOrDefault()!.Port,
                            ServerName = deployLacRulesCommand.Servers.FirstOrDefault()!.ServerName
                        }
                    },
                    Message = "No Credentials found for the Plugin",
                    Status = BravaTia.BrokerClient.Models.Enums.BrokerCommandResultStatus.ERROR
                };
                var resultResponse = new BravaTia.BrokerClient.Models.CloudBrokerAgent.Command.Response.CloudBrokerAgentCommandResponse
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
                command.Response = resultResponse;
                // The execution is recorded as Succeeded while the result Status is ERROR. The
                // reply itself carries the reason.
                command.SendStatus = ExecutionStatus.Succeeded;
                    command.Status = BravaTia.BrokerClient.Models.Enums.BrokerCommandResultStatus.ERROR;
                _persistorService.UpdateCommandById(command.Id, command);
                await _commandsWorker.SendResponseCommand(command, cancellationToken);
                return;
            }

            // The worker's return value is what gets sent, not the local command object. Its
            // SendStatus is updated separately below.
            var commandResponse = await _pluginsAllocationExternalWorker.ProcessDeployCommand(deployLacRulesCommand ,command, thisPlugin,
                _serviceRequest.Name, userData, cancellationToken);

            await _commandsWorker.SendResponseCommand(commandResponse, cancellationToken);
            // A scan-data job is scheduled only for the first credential's id, even when the
            // plugin has several.
            await _pluginScanDataInquiryJob.ScheduleOneTimeJobAsync(cred.FirstOrDefault()!.Id, _serviceRequest.Name,
                TimeSpan.FromSeconds(_pluginsSettings.PuppeteerOptions.PublishDelay));
            // Succeeded is saved only after sending and scheduling complete. If either throws, the
            // stored status stays Processing.
            command.SendStatus = ExecutionStatus.Succeeded;
            _persistorService.UpdateCommandById(command.Id, command);
        }
        else
        {
            _logger.LogInformation(
                "Process Deploy Command not done as getting serilize error for command id '{Id}' and '{PluginType}'.",
                command.Id, thisPlugin);
            // A null deserialization result marks the command Failed with ERROR and sends no
            // response for it.
            command.SendStatus = ExecutionStatus.Failed;
            command.Status = BravaTia.BrokerClient.Models.Enums.BrokerCommandResultStatus.ERROR;
            _persistorService.UpdateCommandById(command.Id, command);
        }
    }

    /// <summary>
    /// Copies the request's identifying fields into a cloud response and embeds the serialized
    /// inner response. A null Message becomes an empty string. Status is the enum name; for
    /// example, BrokerCommandResultStatus.SUCCESS gives "SUCCESS".
    /// </summary>
    private static BravaTia.BrokerClient.Models.CloudBrokerAgent.Command.Response.CloudBrokerAgentCommandResponse BuildCloudResponse(
        Command command,
        DeployLacRulesCommandResponse response)
    {
        var resultResponse = new BravaTia.BrokerClient.Models.CloudBrokerAgent.Command.Response.CloudBrokerAgentCommandResponse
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
        return resultResponse;
    }

    /// <summary>
    /// Applies the final response and both statuses, saves, and then sends. Because the save comes
    /// first, the stored state is already final even if sending throws.
    /// </summary>
    private async Task FinalizeAndSendCommandAsync(
        Command command,
        BravaTia.BrokerClient.Models.CloudBrokerAgent.Command.Response.CloudBrokerAgentCommandResponse cloudResponse,
        ExecutionStatus executionStatus,
        BrokerCommandResultStatus resultStatus,
        string? errorMessage,
        CancellationToken cancellationToken)
    {
        command.Response = cloudResponse;
        command.SendStatus = executionStatus;
        command.Status = resultStatus;
        // A null errorMessage keeps the existing message. The success path passes null, so any
        // earlier text stays in place.
        command.Message = errorMessage ?? command.Message;
        _persistorService.UpdateCommandById(command.Id, command);
        await _commandsWorker.SendResponseCommand(command, cancellationToken);
    }
}
