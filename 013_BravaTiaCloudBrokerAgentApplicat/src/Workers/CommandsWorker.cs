/*
 * Polls the broker hub for commands meant for this machine and turns them into pending Command
 * records, and sends a stored command's result back before removing its record. GetBrokersCommands
 * asks each stored receiver in turn, identified by the lowercase host name and the agent id from
 * the environment. Commands are kept only when their plugin type name is known, or when they are
 * the SaaS agent update command.
 */
using Microsoft.Extensions.Logging;
using BravaTia.BrokerClient.Models.CloudBrokerAgent.Command.Request;
using BravaTia.CloudBrokerAgent.Application.Common.Exceptions;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;
using BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings;
using Microsoft.Extensions.Options;
using BravaTia.CloudBrokerAgent.Application.Common.Extensions;

namespace BravaTia.CloudBrokerAgent.Application.Workers;

public class CommandsWorker : ICommandsWorker
{
    private IPersistorService _persistorService;
    private readonly IServiceRequestSettings _serviceRequest;
    private readonly IBrokerHubConnectorService _brokerHubConnectorService;
    private readonly ILogger<CommandsWorker> _logger;
    private readonly PluginsSettings _pluginsSettings;

    public CommandsWorker(
        IServiceRequestSettings serviceRequest,
        IPersistorService persistorService,
        ILogger<CommandsWorker> logger,
        IBrokerHubConnectorService brokerHubConnectorService,
        IOptions<PluginsSettings> pluginsSettings)
    {
        _persistorService = persistorService;
        _serviceRequest = serviceRequest;
        _brokerHubConnectorService = brokerHubConnectorService;
        _logger = logger;
        _pluginsSettings = pluginsSettings.Value;
    }

    /// <summary>
    /// Receivers are queried one after another; an exception from any of them is caught by the
    /// outer handler, skips the receivers not yet reached, and is logged rather than rethrown.
    /// </summary>
    public async Task GetBrokersCommands(CancellationToken cancellationToken)
    {
        try
        {
            var _hostName = System.Net.Dns.GetHostName().ToLowerInvariant()
                 ?? throw new NotFoundException("No Host Name found");
            // Read on each call and passed on as is, even when the variable is unset and the value
            // is null.
            var _brokerid = Environment.GetEnvironmentVariable("CloudBrokerAgentId");
            // Fetch all receivers and map id and clientid
            var receiverInfoList = _persistorService.GetBrokerHubReceivers()
                .Select(x => new { x.Id, x.ClientId })
                .ToList();
            foreach (var receiverInfo in receiverInfoList)
            {
                // The first element is a success flag and the second the payload; both must hold
                // for any command to be stored.
                var (responseDto, data) = await _brokerHubConnectorService.GetCommand(receiverInfo.Id, _hostName, _brokerid, cancellationToken);
                // A false flag and a null payload lead to the same log message.
                if (responseDto)
                {

                    if (data != null)
                    {
                        // An empty command list adds nothing and logs nothing.
                        if (data.Commands.Count > 0)
                        {
                            foreach (CloudBrokerAgentCommandRequest command in data.Commands)
                            {
                                // Commands whose PlugInType names a known plugin type are stored
                                // with its numeric value, and with the raw name as Vendor.
                                if (PlugInTypeExtension.TryGetPluginTypeFromName(command.PlugInType, out var pluginType))
                                {
                                    // Each stored command starts as Pending with a UTC creation
                                    // time and keeps the receiver's Id and ClientId for the later
                                    // reply.
                                    _persistorService.AddCommand(new Command
                                    {
                                        ReceiverId = receiverInfo.Id,
                                        ClientId = receiverInfo.ClientId,
                                        Request = command,
                                        PluginType = (int)pluginType,
                                        SendStatus = ExecutionStatus.Pending,
                                        CreatedOn = DateTime.UtcNow,
                                        Vendor = command.PlugInType
                                    });
                                }
                                else
                                {
                                    // For an unknown plugin type, only the SaaS agent update
                                    // command, matched without regard to case, is kept; every
                                    // other such command is dropped after this log entry.
                                    _logger.LogInformation(
                                        "GetCommand: Plugin Type missing {PlugInType} for ClientId {ClientId}",
                                        command.PlugInType,
                                        receiverInfo.ClientId);
                                    if (String.Equals(command.CommandKey, "Update_SaaSAgent_Command", StringComparison.OrdinalIgnoreCase))
                                    {
                                        // This record leaves PluginType and Vendor at their
                                        // default values.
                                        _persistorService.AddCommand(new Command
                                        {
                                            ReceiverId = receiverInfo.Id,
                                            ClientId = receiverInfo.ClientId,
                                            Request = command,
                                            SendStatus = ExecutionStatus.Pending,
                                            CreatedOn = DateTime.UtcNow,
                                        });
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        _logger.LogInformation(
                            "GetCommand: Not recieved any command from Broker hub {Response} for ClientId {ClientId}",
                            responseDto,
                            receiverInfo.ClientId);
                    }
                }
                else
                {
                    _logger.LogInformation(
                        "GetCommand: Not recieved any command from Broker hub {Response} for ClientId {ClientId}",
                        responseDto,
                        receiverInfo.ClientId);
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Getting error");
        }
    }
    /// <summary>
    /// Sends the stored Response to the command's receiver. On success the record is marked Sent
    /// and then deleted; on failure the error is logged, not rethrown, and the record stays with
    /// its previous status.
    /// </summary>
    public async Task SendResponseCommand(Command request, CancellationToken cancellationToken)
    {
        try
        {
            await _brokerHubConnectorService.SendCommandResultRequestAsync(
                request.ReceiverId,
                request.Response,
                _pluginsSettings.PuppeteerOptions.Compress,
                cancellationToken);
            request.SendStatus = ExecutionStatus.Sent;
            _persistorService.UpdateCommandById(request.Id, request);
            _persistorService.DeleteCommandById(request.Id);
        }
        catch (Exception ex)
        {
            _logger.LogError(
                ex,
                "Getting sending Command response to Broker Hub for ClientId {ClientId}",
                request.ClientId ?? string.Empty);
        }
    }
}
