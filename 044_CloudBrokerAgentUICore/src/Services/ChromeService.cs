using System.Diagnostics;
using System.Net.NetworkInformation;
using CloudBrokerAgentUI.Core.Configuration;
using CloudBrokerAgentUI.Core.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace CloudBrokerAgentUI.Core.Services;

/// <summary>
/// Opens a plug-in's site in Chrome on the shared user data directory, so the user can sign in and
/// save the password that the agent's plug-ins then use. LaunchChrome answers true, and launches
/// nothing, while the agent's service has Chrome open on that directory (one of its debugging ports
/// is taken).
/// </summary>
public class ChromeService : IChromeService
{
    private readonly ChromeSettings _settings;
    private readonly ILogger<ChromeService> _logger;

    public ChromeService(IOptions<ChromeSettings> settings, ILogger<ChromeService> logger)
    {
        _settings = settings.Value;
        _logger = logger;
    }

    public bool LaunchChrome(string url)
    {
        if ((_settings.ServiceRemoteDebuggingPorts ?? []).Any(IsPortInUse))
        {
            return true;
        }

        var arguments = new List<string>();
        if (!string.IsNullOrEmpty(_settings.UserDataDirectory))
        {
            arguments.Add($"--user-data-dir={_settings.UserDataDirectory}");
        }
        var port = (_settings.GUIRemoteDebuggingPorts ?? []).FirstOrDefault(p => !IsPortInUse(p));
        if (port != 0)
        {
            arguments.Add($"--remote-debugging-port={port}");
        }
        arguments.Add(url);

        var startInfo = new ProcessStartInfo(_settings.ChromePath ?? "chrome") { UseShellExecute = false };
        arguments.ForEach(startInfo.ArgumentList.Add);
        Process.Start(startInfo);
        _logger.LogInformation("Launched Chrome with {Url}", url);
        return false;
    }

    public bool IsPortInUse(int port)
        => IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(endpoint => endpoint.Port == port);
}
