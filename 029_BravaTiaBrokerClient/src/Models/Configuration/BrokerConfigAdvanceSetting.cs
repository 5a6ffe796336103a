/*
 * Groups two log-level names, kept as plain strings, with a switch for TCP monitoring.
 */
namespace BravaTia.BrokerClient.Models.Configuration
{
	public class BrokerConfigAdvanceSetting
	{
		public string ServiceLogLevel { get; set; }

		public string ConfiguratorLogLevel { get; set; }

		public bool TcpMonitoringEnabled { get; set; }
	}
}
