/*
 * Describes a server by host, port and vendor. Its LmType and output format are nullable and stay
 * null until set.
 */
using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models.LAC
{
	public class Server
	{
		public string ServerHost { get; set; }=null;

		public int ServerPort { get; set; }=0;

		public string Vendor { get; set; }=null;

		public LmType? LmType { get; set; }

		public BrokerOutPutFormat? OutputFormat { get; set; }
	}
}
