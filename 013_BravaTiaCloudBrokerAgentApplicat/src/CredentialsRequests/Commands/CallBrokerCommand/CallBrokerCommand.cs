/*
 * Declares an empty MediatR request that carries no data and returns no result.
 */
using MediatR;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.CallBrokerCommand;

public record CallBrokerCommand : IRequest
{
} 
