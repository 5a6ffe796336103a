/*
 * Identifies one host and port by its own id and its server's id.
 */
namespace BravaTia.BrokerClient.Models.LMServerEvents
{
	public class LicenseManagerHost
	{
		public int ID { get; set; }

		public int ServerId { get; set; }

		public string Host { get; set; }

		public int Port { get; set; }
	}
}
