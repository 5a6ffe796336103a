/*
 * Request to record a successful request time for one credential.
 */
namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.UpdateCredentialRequestTimeCommand;

using MediatR;

[ExcludeFromCodeCoverage]
public record UpdateCredentialRequestTimeCommand(int Id) : IRequest;
