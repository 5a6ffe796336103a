/*
 * Deletes one credential by Id by passing the Id and the cancellation token straight to the
 * credentials worker. The handler returns the worker's task without awaiting it, so any failure
 * surfaces where the caller awaits.
 */
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.DeleteCredentialsByIdCommand;

/// <summary>
/// As a positional record, the Id is set through the constructor and the record compares by value.
/// </summary>
public record DeleteCredentialsByIdCommand(int Id) : IRequest { }

public class DeleteCredentialsByIdHandler : IRequestHandler<DeleteCredentialsByIdCommand>
{
	private readonly ICredentialsWorker _credentialsWorker;
	private readonly IServiceRequestSettings _serviceRequest;
	public DeleteCredentialsByIdHandler(IServiceRequestSettings serviceRequest, ICredentialsWorker credentialsWorker)
	{
		_credentialsWorker = credentialsWorker;
		_serviceRequest = serviceRequest;
	}

	public Task Handle(DeleteCredentialsByIdCommand request, CancellationToken cancellationToken)
	{
		return _credentialsWorker.DeleteCredentialByIdAsync(request.Id, cancellationToken);
	}
}
