/*
 * Shared request fields for broker commands: an id, a vendor and the target servers, each given by
 * name and port. The server list starts empty.
 */
using System.Collections.Generic;

namespace BravaTia.BrokerClient.Models.NewBrokerCommand.Request
{
    public class BrokerCommandRequestBase
    {
        public string Id { get; set; } = null;

        public List<Server> Servers { get; set; } = new List<Server>();

        public string Vendor { get; set; } = null;
    }
}
