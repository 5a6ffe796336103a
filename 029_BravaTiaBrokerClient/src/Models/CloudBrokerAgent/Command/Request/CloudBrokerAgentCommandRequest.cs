/*
 * Describes a command sent to a broker: ids, target broker and host, command key, plug-in type and
 * name, with command and user data kept as raw strings, all null until set.
 */
namespace BravaTia.BrokerClient.Models.CloudBrokerAgent.Command.Request;

public class CloudBrokerAgentCommandRequest
{
    public string Id { get; set; } = null;

    public string GeneratedId { get; set; } = null;

    public string BrokerId { get; set; } = null;

    public string HostName { get; set; } = null;

    public string CommandKey { get; set; } = null;

    public string PlugInType { get; set; } = null;

    public string CommandName { get; set; } = null;

    public string CommandData { get; set; } = null;

    public string UserData { get; set; } = null;
}
