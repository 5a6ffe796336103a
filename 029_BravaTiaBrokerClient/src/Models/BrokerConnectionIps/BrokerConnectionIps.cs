/*
 * Reports the client connections seen on one server host and optional port, each with IP,
 * workstation and user name. ToString gives its Newtonsoft JSON form.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace BravaTia.BrokerClient.Models.BrokerConnectionIps;

public class BrokerConnectionIps : BaseBrokerRequest
{
    public string ServerHost { get; set; } = null;

    public IList<BrokerConnectionIpData> ConnectionIpInfo { get; set; } = new List<BrokerConnectionIpData>();

    public int? Port { get; set; }

    public override string ToString() => JsonConvert.SerializeObject(this);
}

public class BrokerConnectionIpData
{
    public string Ip { get; set; } = null;

    public string WorkStation { get; set; } = null;

    public string UserName { get; set; } = null;
}
