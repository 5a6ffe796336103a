/*
 * Configuration of one port on a host, with type, vendors as a single string, date format and
 * sample rate. The usings follow the file-scoped namespace, so the relative
 * Models.CloudBrokerAgent.SpecificConfiguration name resolves inside BravaTia.BrokerClient.
 */
namespace BravaTia.BrokerClient.Models.CloudBrokerAgent.Configuration;

using Models.CloudBrokerAgent.SpecificConfiguration;
using Newtonsoft.Json;

public class BrokerConfigPort
{
    public string LmType { get; set; }

    public string Name { get; set; }

    public int PortNumber { get; set; }

    public string HostName { get; set; }

    public bool IsActive { get; set; }

    public bool IsSync { get; set; }

    public string Vendors { get; set; }

    public string DatetimeFormat { get; set; }

    public int SampleRate { get; set; }

    public BrokerSpecificConfiguration BrokerSpecificConfiguration { get; set; }
}
