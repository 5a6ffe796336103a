/*
 * Holds settings for launching Chrome; the nullable members, including both debugging-port lists,
 * stay null when not configured.
 */
namespace CloudBrokerAgentUI.Core.Configuration;

public class ChromeSettings
{
    public string? ChromePath { get; set; }
    public string? UserDataDirectory { get; set; }
    public bool IsProd { get; set; }
    public IList<int>? ServiceRemoteDebuggingPorts { get; set; }
    public IList<int>? GUIRemoteDebuggingPorts { get; set; }
}
