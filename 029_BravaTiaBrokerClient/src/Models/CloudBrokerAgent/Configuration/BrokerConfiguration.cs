/*
 * Root of a broker configuration: file name, version, IP, advanced log settings, and server and
 * receiver lists. The lists start empty, while AdvanceSetting starts null.
 */
namespace BravaTia.BrokerClient.Models.CloudBrokerAgent.Configuration;

public class BrokerConfiguration
{
    public string FileName { get; set; }

    public string Version { get; set; }

    public string Ip { get; set; }

    public BrokerConfigAdvanceSetting AdvanceSetting { get; set; }

    public IList<BrokerConfigServer> Servers { get; set; } = new List<BrokerConfigServer>();

    public IList<BrokerConfigReceiver> Receivers { get; set; } = new List<BrokerConfigReceiver>();
}
