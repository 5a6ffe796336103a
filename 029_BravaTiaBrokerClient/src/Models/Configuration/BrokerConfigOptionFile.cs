/*
 * Points at one option file and a backup folder, with a description, an integer interval and an
 * enable switch.
 */
namespace BravaTia.BrokerClient.Models.Configuration
{
	public class BrokerConfigOptionFile
	{
		public string Path { get; set; }

		public string BackupFolderPath { get; set; }

		public string FileDescription { get; set; }

		public int TimeInterval { get; set; }

		public bool Enabled { get; set; }
	}
}
