/*
 * Describes one watched log file by path, vendor, type and charset. It also has an integer size
 * limit and interval, an enable switch and a boolean FileNamePattern flag.
 */
using System;

namespace BravaTia.BrokerClient.Models.Configuration
{
	public class BrokerConfigLogFile
	{
		public string FilePath { get; set; }

		public int SizeLimit { get; set; }

		public int TimeInterval { get; set; }

		public string Description { get; set; }

		public bool Enabled { get; set; }

		public bool FileNamePattern { get; set; }

		public string Type { get; set; }

		public string Vendor { get; set; }

		public string Charset { get; set; }
	}
}
