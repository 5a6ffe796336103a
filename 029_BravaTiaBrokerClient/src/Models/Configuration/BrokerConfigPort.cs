/*
 * Describes one port on a server: its number, name and LmType, and the commands, log files and
 * vendors attached to it. It also holds license file paths and watch settings, cluster and
 * failover markers, and display settings such as locale and date-time format. The three lists
 * start empty, so callers can add to them without checking for null. AssetOrder and SehUtnLayout
 * start null.
 */
using System.Collections.Generic;

namespace BravaTia.BrokerClient.Models.Configuration
{
	public class BrokerConfigPort
	{
		public IList<BrokerConfigCommand> Commands { get; set; } = new List<BrokerConfigCommand>();

		public IList<BrokerConfigLogFile> LogFiles { get; set; } = new List<BrokerConfigLogFile>();

		public string LmType { get; set; }

		public string Name { get; set; }

		public int PortNumber { get; set; }

		public IList<BrokerConfigVendor> Vendors { get; set; } = new List<BrokerConfigVendor>();

		public string Charset { get; set; }

		public string LicenseFilePath { get; set; }

		public string ManualLicenseFilePath { get; set; }

		public bool IsLicensePathManuallyConfigured { get; set; }

		public bool IsWatchLicenseFile { get; set; }

		public int IntervalWatchLicenseFile { get; set; }

		public bool IsActive { get; set; }

		public bool SortingAllowed { get; set; }

		public IList<string> AssetOrder { get; set; }

		public bool IsDemo { get; set; }

		public string CommandPath { get; set; }

		public bool UseService { get; set; }

		public bool Cluster { get; set; }

		public bool FailoverInstance { get; set; }

		public string ClusterName { get; set; }

		public BrokerConfigSehUtnLayout SehUtnLayout { get; set; }

		public string Locale { get; set; }

		public string DatetimeFormat { get; set; }
	}
}
