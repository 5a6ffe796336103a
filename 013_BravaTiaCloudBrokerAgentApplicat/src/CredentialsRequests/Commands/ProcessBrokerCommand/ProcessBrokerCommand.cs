/*
 * Request message with no fields, dispatched through MediatR and returning nothing.
 */
namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.ProcessBrokerCommand;

using MediatR;

[ExcludeFromCodeCoverage]
public record ProcessBrokerCommand : IRequest;
