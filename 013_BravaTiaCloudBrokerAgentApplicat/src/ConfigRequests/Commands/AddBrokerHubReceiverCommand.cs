/*
 * Adds a broker hub receiver, or overwrites the stored one when a receiver matching the request's
 * data already exists, and then publishes an asset event. The request is checked for a location
 * and mapped to a new entity. Both timestamps are set to now and Scope is emptied. An existing
 * match keeps its stored Id, and if any credentials are stored, the agent's current configuration
 * is sent to it through the connector service. Any failure, a blank location included, reaches the
 * caller as a NotFoundException that carries only the original message.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Options;
using BravaTia.BrokerClient.Models.CloudBrokerAgent.Configuration;
using BravaTia.CloudBrokerAgent.Application.Common.Exceptions;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;
using BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Models;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Queries;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands;

public record AddBrokerHubReceiverCommand : BrokerHubReceiverDto, IRequest;

public class AddBrokerHubReceiverHandler(
    IMediator mediator,
    IMapper mapper,
    IPersistorService persistorService,
    IBrokerHubConnectorService brokerHubConnectorService,
    IAssetManagementEventsWorker assetManagementEventsWorker,
    IOptions<PluginsSettings> pluginsSettings)
    : IRequestHandler<AddBrokerHubReceiverCommand>
{
    public async Task Handle(AddBrokerHubReceiverCommand request, CancellationToken cancellationToken)
    {
        try
        {
            validateLocation(request);
            var updCommand = mapper.Map<Domain.Entities.BrokerHubReceiver>(request);
            updCommand.CreatedOn = DateTime.UtcNow;
            updCommand.UpdatedOn = DateTime.UtcNow;
            updCommand.Scope = string.Empty;

            if (persistorService.IsBrokerHubReceiverPresentByData(request))
            {
                var persistedCommand = persistorService.GetBrokerHubReceiverByData(request);
                // The row to update is chosen by the Id from the data lookup, not by any Id the
                // request carries.
                persistorService.UpdateBrokerHubReceiver(persistedCommand.Id, updCommand);
                // Configuration is pushed only when at least one credential exists. With none, the
                // update is stored but nothing is sent.
                if (persistorService.GetAllCredentials().Count > 0)
                {
                    var id = persistedCommand.Id;
                    var configurationRequest = await mediator.Send(new GetCloudBrokerAgentConfigurationRequest(), cancellationToken);
                    await brokerHubConnectorService.SendConfigurationRequestAsync(id, configurationRequest, pluginsSettings.Value.PuppeteerOptions.Compress, cancellationToken);
                }
            }
            else
                persistorService.AddInsertBrokerHubReceiver(updCommand);
            // Runs after both the update branch and the insert branch.
            await assetManagementEventsWorker.PublishAssetEventAsync(cancellationToken);
        }
        catch (Exception e)
        {
            // Wraps every exception, the validation one included. It keeps the message but not the
            // original exception or its type.
            throw new NotFoundException(e.Message);
        }
    }

    private static void validateLocation(AddBrokerHubReceiverCommand request)
    {
        if (String.IsNullOrEmpty(request.Location))
        {
            throw new NotFoundException("Broker Hub URL should not blank");
        }
    }
}
