/*
 * Describes one configured command: its command line, format, key and type, and an integer
 * interval and timeout whose unit is not fixed here. It also has switches for enabling, prompting,
 * and suppressing timeout output or exit-code checks.
 */
using System;

namespace BravaTia.BrokerClient.Models.Configuration
{
	public class BrokerConfigCommand
	{
		public string Format { get; set; }

		public string Key { get; set; }

		public string CommandLine { get; set; }

		public string Type { get; set; }

		public int TimeInterval { get; set; }

		public bool Enabled { get; set; }

		public bool NeedPromptExec { get; set; }

		public string CommandSeparator { get; set; }

		public bool SuppressTimeoutErrorOutput { get; set; }

		public bool SuppressExitCodeValidation { get; set; }

		public int CommandTimeout { get; set; }
	}
}
