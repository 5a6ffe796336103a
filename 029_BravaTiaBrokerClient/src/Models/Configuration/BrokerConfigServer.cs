/*
 * Pairs a host name with its ports. The port list starts empty rather than null.
 */
using System.Collections.Generic;

namespace BravaTia.BrokerClient.Models.Configuration
{
	public class BrokerConfigServer
	{
		public string Host { get; set; }

		public IList<BrokerConfigPort> Ports { get; set; } = new List<BrokerConfigPort>();
	}
}
