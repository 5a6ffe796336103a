/*
 * Root of the configuration tree: servers, each with its ports, plus receivers and advanced
 * settings. Both lists start empty, while AdvanceSetting starts null.
 */
using System.Collections.Generic;

namespace BravaTia.BrokerClient.Models.Configuration
{
	public class BrokerConfiguration
	{
		public string WebUIPort { get; set; }

		public string FileName { get; set; }

		public IList<BrokerConfigServer> Servers { get; set; } = new List<BrokerConfigServer>();

		public BrokerConfigAdvanceSetting AdvanceSetting { get; set; }

		public IList<BrokerConfigReceiver> Receivers { get; set; } = new List<BrokerConfigReceiver>();
	}
}
