/*
 * Links one vendor name to the option file configured for it.
 */
namespace BravaTia.BrokerClient.Models.Configuration
{
	public class BrokerConfigVendor
	{
		public string Vendor { get; set; }

		public BrokerConfigOptionFile OptionFile { get; set; }
	}
}
