/*
 * Request to release one credential, identified by its integer Id.
 */
using MediatR;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.ReleaseCredentialsByIdCommand;

[ExcludeFromCodeCoverage]
public record ReleaseCredentialsByIdCommand(int Id) : IRequest;
