/*
 * Stored command addressed to one receiver, pairing its request with the response once one
 * arrives. SendStatus tracks delivery, and Status holds the command's own result. The request
 * starts as an empty object rather than null.
 */
using BravaTia.BrokerClient.Models.CloudBrokerAgent.Command.Request;
using BravaTia.BrokerClient.Models.CloudBrokerAgent.Command.Response;
using BravaTia.BrokerClient.Models.Enums;
using BravaTia.CloudBrokerAgent.Domain.Enums;

namespace BravaTia.CloudBrokerAgent.Domain.Entities;

public class Command : BaseEntityExt
{
    public const string CollectionName = "Commands";
    public required int ReceiverId { get; set; }
    public string? ClientId { get; set; }
    public string? Vendor { get; set; }
    public string? Message { get; set; }
    public ExecutionStatus SendStatus { get; set; }

    public BrokerCommandResultStatus Status { get; set; }
    public int PluginType { get; set; }
    public CloudBrokerAgentCommandResponse? Response { get; set; }
    public CloudBrokerAgentCommandRequest Request { get; set; } = new CloudBrokerAgentCommandRequest();
}
