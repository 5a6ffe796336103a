/*
 * Settings for one vendor option file: its path, backup folder, description, a time interval and
 * an enabled flag.
 */
namespace BravaTia.BrokerClient.Models.CloudBrokerAgent.Configuration;

public class BrokerConfigOptionFile
{
    public string Path { get; set; }

    public string BackupFolderPath { get; set; }

    public string FileDescription { get; set; }

    public int TimeInterval { get; set; }

    public bool Enabled { get; set; }
}
