/*
 * Reply to a command: it inherits every request field, so a reply can carry the command's fields,
 * and adds response text, message and status.
 */
using BravaTia.BrokerClient.Models.CloudBrokerAgent.Command.Request;

namespace BravaTia.BrokerClient.Models.CloudBrokerAgent.Command.Response;

public class CloudBrokerAgentCommandResponse :CloudBrokerAgentCommandRequest
{
    public string CommandResponse { get; set; } = null;

    public string Message { get; set; } = null;

    public string Status { get; set; } = null;
}
