/*
 * Adds a configuration tree and a machine name to the base request fields.
 */
namespace BravaTia.BrokerClient.Models.Configuration
{
    public class BrokerConfigurationRequest : BaseBrokerRequest
    {
        public BrokerConfiguration Configuration { get; set; }
        public string MachineName { get; set; }
    }
}
