/*
 * Holds four integers, one each for feature, port, user and status.
 */
namespace BravaTia.BrokerClient.Models.Configuration
{
	public class BrokerConfigSehUtnLayout
	{
		public int Feature { get; set; }

		public int Port { get; set; }

		public int User { get; set; }

		public int Status { get; set; }
	}
}
