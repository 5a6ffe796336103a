using BravaTia.BrokerClient.Models.CloudBrokerAgent.Command.Request;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;

using System.Collections.Generic;

/// <summary>
/// Response model for command client service operations.
/// </summary>
public class CommandResponseDto
{
    /// <summary>
    /// Gets or sets the list of commands to execute.
    /// </summary>
    public List<CloudBrokerAgentCommandRequest> Commands { get; set; } = new();
}
