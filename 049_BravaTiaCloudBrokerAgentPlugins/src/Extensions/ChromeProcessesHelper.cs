/*
 * Tells whether a running Chrome-family process was started with a given profile directory and one
 * of several remote debugging ports, by matching flags in each process's command line. The
 * interface method filters processes by name and reads each command line through GetCommandLine.
 * It returns the first match it finds, or (false, 0).
 */
using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace BravaTia.CloudBrokerAgent.Plugins.Extensions;

public interface IChromeProcessesHelper
{
    /// <summary>
    /// Whether a running Chrome uses the profile directory with one of the remote debugging ports,
    /// and which port.
    /// </summary>
    (bool IsUsing, int OccupiedPort) IsChromeUsingAnyPortWithDirectory(IList<int> ports, string userDataDirectory);
}

/// <summary>
/// Reads the command lines of the running Chrome/Chromium processes (from /proc where the system
/// has one).
/// </summary>
public class ChromeProcessesHelper : IChromeProcessesHelper
{
    private readonly ILogger<ChromeProcessesHelper> _logger;

    public ChromeProcessesHelper(ILogger<ChromeProcessesHelper> logger)
    {
        _logger = logger;
    }

    public (bool IsUsing, int OccupiedPort) IsChromeUsingAnyPortWithDirectory(IList<int> ports, string userDataDirectory)
    {
        // With no ports or no directory, no process is scanned at all.
        if (ports == null || ports.Count == 0 || string.IsNullOrEmpty(userDataDirectory))
        {
            return (false, 0);
        }

        // "chrom" matches both chrome and chromium names, in any case.
        foreach (var process in Process.GetProcesses().Where(p => p.ProcessName.Contains("chrom", StringComparison.OrdinalIgnoreCase)))
        {
            var commandLine = GetCommandLine(process.Id);
            // This is a substring test, so the directory /tmp/p also matches a process started
            // with --user-data-dir=/tmp/p2.
            if (commandLine == null || !commandLine.Contains($"--user-data-dir={userDataDirectory}", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            foreach (var port in ports)
            {
                // This is also a substring test: port 92 matches --remote-debugging-port=9222.
                // Ports are tried in list order, and the first hit wins.
                if (commandLine.Contains($"--remote-debugging-port={port}"))
                {
                    _logger.LogDebug("Chrome process {Id} uses port {Port} with {Directory}.", process.Id, port, userDataDirectory);
                    return (true, port);
                }
            }
        }

        return (false, 0);
    }

    private static string GetCommandLine(int processId)
    {
        try
        {
            var path = $"/proc/{processId}/cmdline";
            // The arguments in cmdline are separated by NUL characters, and turning them into
            // spaces lets the flag substrings match. Where no /proc file exists, the result is
            // null and the process is skipped.
            return File.Exists(path) ? File.ReadAllText(path).Replace('\0', ' ') : null;
        }
        catch (IOException)
        {
            // A process can exit or refuse reading between listing and reading, and null makes the
            // loop skip it.
            return null;
        }
        catch (UnauthorizedAccessException)
        {
            return null;
        }
    }
}
