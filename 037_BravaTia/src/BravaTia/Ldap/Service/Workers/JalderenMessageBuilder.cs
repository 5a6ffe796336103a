/*
 * Serializes any object to JSON with Json.NET and returns it wrapped as XML text. The root ULM
 * holds a MESSAGE element, then an LdapJsonContainer element whose type attribute is the request
 * type, then the JSON as ULM's own text.
 */
using Newtonsoft.Json;
using BravaTia.Ldap.Models.Enum;
using System.Xml.Linq;

namespace BravaTia.Ldap.Service.Workers
{
	public class JalderenMessageBuilder
	{

		private JalderenRequestType _type;
		private string _json;

		public JalderenMessageBuilder()
		{

		}
		public string BuildMessage<T>(T obj, JalderenRequestType type)
		{
			_type = type;
			_json = JsonConvert.SerializeObject(obj);
			return GetXdoc().ToString();
		}

		private  XDocument GetXdoc()
		{
			var xdoc = new XDocument(
				new XElement("ULM",
					new XElement("MESSAGE", new XAttribute("type", "LdapMessage")),
					new XElement("LdapJsonContainer", new XAttribute("type", _type)),
					_json
				)
			);
			return xdoc;
		}

	}
}
