/*
 * Reports connection counts per port plus a total, and ToString gives JSON. The total is set on
 * its own and is not computed from the list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BravaTia.BrokerClient.Models.ConnectionMonitoring
{
	public class BrokerConnectionMonitoringRequest : BaseBrokerRequest
	{
		public List<BrokerPortConnection> PortwiseConnections { get; set; }

		public int TotalConnections { get; set; } = 0;

		public override string ToString() => JsonConvert.SerializeObject(this);
	}
}
