/*
 * Replaces the whitelist data stored for a credential, then publishes an asset event. Persisting
 * comes first, so the event is published after the new list is stored. If the publish call fails,
 * the stored data stays updated.
 */
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.UpdateAvailableWhiteListDataCommand;

public class UpdateAvailableWhiteListDataCommandHandler(
    IPersistorService persistorService,
    IAssetManagementEventsWorker assetManagementEventsWorker) : IRequestHandler<UpdateAvailableWhiteListDataCommand>
{
    private IPersistorService _persistorService = persistorService;
    private readonly IAssetManagementEventsWorker _assetManagementEventsWorker = assetManagementEventsWorker;

    public async Task Handle(UpdateAvailableWhiteListDataCommand request, CancellationToken cancellationToken)
    {
        _persistorService.UpdateWhiteListedTenantDataByCredentialId(request.CredentialId, request.WhiteListData);
        await _assetManagementEventsWorker.PublishAssetEventAsync(cancellationToken);
    }
}
