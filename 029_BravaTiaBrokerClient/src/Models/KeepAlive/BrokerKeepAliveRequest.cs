/*
 * Reports the broker's installation path and version, plus the machine's IP, name, operating
 * system, Java version and time zone, all as plain strings. ToString renders the request as JSON.
 */
using Newtonsoft.Json;
using BravaTia.BrokerClient.Models.KeepAlive;

namespace BravaTia.BrokerClient.Models.KeepAlive
{
    public class BrokerKeepAliveRequest: BaseBrokerRequest
    {
        public string BrokerInstallationPath { get; set; }

        public string BrokerVersion { get; set; }

        public string Ip { get; set; }

        public string JavaVersion { get; set; }

        public string MachineName { get; set; }

        public string MachineOperatingSystem { get; set; }

        public string LmTimeZone { get; set; }

        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
