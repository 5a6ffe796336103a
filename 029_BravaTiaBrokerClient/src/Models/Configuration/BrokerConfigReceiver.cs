/*
 * Configures one receiver endpoint by URL and entry id. It has switches for SSL, compression and
 * buffering, buffer limits counted in messages and in kilobytes, a send timeout, and optional SaaS
 * login data.
 */
namespace BravaTia.BrokerClient.Models.Configuration
{
	public class BrokerConfigReceiver
	{
		public BrokerConfigSaasData Saas { get; set; }

		public string ReceiverUrl { get; set; }

		public bool IsActive { get; set; }

		public bool Ssl { get; set; }

		public bool ActivateBuffering { get; set; }

		public bool Compressed { get; set; }

		public int MaxNumberOfMessagesInBuffer { get; set; }

		public int MaxBufferFileSizeKb { get; set; }

		public int SendingTimeOut { get; set; }

		public string EntryId { get; set; }
	}
}
