using MediatR;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.AddProtectCommand;

/// <summary>
/// Add Edit Protect Command
/// </summary>
public record AddEditProtectCommand : ProtectCredentialsDto, IRequest;
