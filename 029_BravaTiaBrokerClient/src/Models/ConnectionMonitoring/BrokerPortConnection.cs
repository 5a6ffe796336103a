/*
 * Pairs one port number with its count of connections.
 */
namespace BravaTia.BrokerClient.Models.ConnectionMonitoring
{
	public class BrokerPortConnection
	{
		public int Port { get; set; }

		public int Connections { get; set; }
	}
}
