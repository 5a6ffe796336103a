/*
 * Defines the add-credentials command as a MediatR request with no response, carrying every
 * CredentialsDto member.
 */
using MediatR;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.AddCredentialsCommand;

public record AddCredentialsCommand : CredentialsDto, IRequest
{

}
