/*
 * Carries a configuration both as an XML document and as the typed tree, together with a broker
 * URL. ToString renders the whole message as JSON through Newtonsoft.
 */
using System.Xml;
using Newtonsoft.Json;
using BravaTia.BrokerClient.Models.Configuration;

namespace BravaTia.BrokerClient.Models.Configuration
{
	public class BrokerConfigurationMessage : BaseBrokerMessage
	{
		public XmlDocument BrokerXml { get; set; }
		public BrokerConfiguration Configuration { get; set; }
		public string BrokerUrl { get; set; }
		public override string ToString() => JsonConvert.SerializeObject(this);
	}
}
