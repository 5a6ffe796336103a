namespace BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings;

/// <summary>
/// The "Plugins" section: the browser settings the plug-ins and the scan job read.
/// </summary>
public partial class PluginsSettings
{
    public PuppeteerOptions PuppeteerOptions { get; set; } = new();
    public PlaywrightOptions PlaywrightOptions { get; set; } = new();
}

public class PuppeteerOptions
{
    public string ChromePath { get; set; }
    public string UserDataDirectory { get; set; }
    public IList<int> ServiceRemoteDebuggingPorts { get; set; } = [];
    public IList<int> GUIRemoteDebuggingPorts { get; set; } = [];
    /// <summary>Minutes a scan waits when the browser profile is busy.</summary>
    public int ConcurrentAccessDelay { get; set; } = 5;
    /// <summary>Seconds before the first tenant import runs.</summary>
    public int PublishDelay { get; set; } = 30;
    public bool IsAlertApplicable { get; set; } = true;
    /// <summary>Sends the hub bodies gzip-compressed.</summary>
    public bool Compress { get; set; }
}

public class PlaywrightOptions
{
    public IList<int> ServiceRemoteDebuggingPorts { get; set; } = [];
    public IList<int> GUIRemoteDebuggingPorts { get; set; } = [];
}
