/*
 * Carries a WSDL location, login credentials and a login session length in minutes.
 */
namespace BravaTia.BrokerClient.Models.Configuration
{
	public class BrokerConfigSaasData
	{
		public string WsdlLocation { get; set; }

		public string Login { get; set; }

		public string Password { get; set; }

		public int LoginSessionMinutes { get; set; }
	}
}
