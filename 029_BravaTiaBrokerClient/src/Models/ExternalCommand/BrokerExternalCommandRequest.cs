/*
 * Adds request details and server info to the base request fields. ToString renders the request as
 * JSON through Newtonsoft.
 */
using Newtonsoft.Json;
using BravaTia.BrokerClient.Models.ExternalCommand;

namespace BravaTia.BrokerClient.Models.ExternalCommand
{
    public class BrokerExternalCommandRequest : BaseBrokerRequest
    {
        public BrokerRequestDetails Details { get; set; }

        public BrokerServerInfo ServerInfo { get; set; }

        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
