/*
 * Sends a list of license files with a read interval and a logs-only switch. ToString serializes
 * the message to JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BravaTia.BrokerClient.Models.LicenseFiles;

namespace BravaTia.BrokerClient.Models.LicenseFiles
{
	public class LicenseFilesUpdateMessage : BaseBrokerMessage
	{
		public int ReadInterval { get; set; }
		public List<LicenseFile> LicenseFiles { get; set; }
		public bool IsLogsOnly { get; set; }
		public override string ToString() => JsonConvert.SerializeObject(this);
	}
}
