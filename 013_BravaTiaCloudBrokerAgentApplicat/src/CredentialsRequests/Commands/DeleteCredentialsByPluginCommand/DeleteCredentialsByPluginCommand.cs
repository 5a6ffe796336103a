/*
 * Deletes every stored credential of one plugin type. The handler reads the matching credentials
 * from the persistor, projects their Ids and hands that sequence to the worker's batch delete
 * together with the cancellation token.
 */
using AutoMapper;
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.DeleteCredentialsByPluginCommand;

public record DeleteCredentialsByPluginCommand(PluginType Plugin) : IRequest { }

public class DeleteCredentialsByPluginHandler : IRequestHandler<DeleteCredentialsByPluginCommand>
{
	private readonly ICredentialsWorker _credentialsWorker;
	private readonly IPersistorService _persistorService;
	private readonly IServiceRequestSettings _serviceRequest;
	public DeleteCredentialsByPluginHandler(IPersistorService persistorService, IServiceRequestSettings serviceRequest, ICredentialsWorker credentialsWorker)
	{
		_credentialsWorker = credentialsWorker;
		_persistorService = persistorService;
		_serviceRequest = serviceRequest;
	}

	public async Task Handle(DeleteCredentialsByPluginCommand request, CancellationToken cancellationToken)
	{
		var credentials = _persistorService.GetCredentialsByPlugin(request.Plugin);

		// Select is deferred, so the Ids are enumerated inside the worker rather than here. When
		// the query returns no credentials, the worker gets an empty sequence. A null result would
		// throw here from Select.
		await _credentialsWorker.DeleteCredentialsByIdsAsync(credentials.Select(y => y.Id), cancellationToken);
	}
}
