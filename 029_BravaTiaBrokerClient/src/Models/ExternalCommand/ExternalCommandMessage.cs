/*
 * Delivers one external command: its format, command line and data, an integer read interval and
 * command key, and a DateTime named ExecutionLmTimeLocal. ToString serializes the message to JSON.
 */
using System;
using BravaTia.BrokerClient.Models.ExternalCommand;
using Newtonsoft.Json;

namespace BravaTia.BrokerClient.Models.ExternalCommand
{
	public class ExternalCommandMessage : BaseBrokerMessage
	{
		public string Format { get; set; }

		public string CommandLine { get; set; }

		public string Data { get; set; }

		public int ReadInterval { get; set; }

		public int CommandKey { get; set; }

		public DateTime ExecutionLmTimeLocal { get; set; }

		public override string ToString() => JsonConvert.SerializeObject(this);
	}
}
