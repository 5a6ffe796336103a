/*
 * One configured host and its ports; Ports starts as an empty list.
 */
namespace BravaTia.BrokerClient.Models.CloudBrokerAgent.Configuration;

public class BrokerConfigServer
{
    public string Host { get; set; }

    public IList<BrokerConfigPort> Ports { get; set; } = new List<BrokerConfigPort>();
}
