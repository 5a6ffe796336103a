/*
 * Request to trigger an immediate sync for one credential, identified by Id.
 */
using MediatR;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.SyncCredentialsByIdCommand;

[ExcludeFromCodeCoverage]
public record SyncCredentialsByIdCommand(int Id) : IRequest;
