/*
 * Carries a whole broker configuration and the sending machine's name on the BaseBrokerRequest
 * fields.
 */
namespace BravaTia.BrokerClient.Models.CloudBrokerAgent.Configuration;

public class CloudBrokerAgentConfigurationRequest : BaseBrokerRequest
{
    public BrokerConfiguration Configuration { get; set; }

    public string MachineName { get; set; }
}
