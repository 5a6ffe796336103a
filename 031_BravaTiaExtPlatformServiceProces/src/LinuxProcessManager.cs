namespace BravaTia.ExtPlatformService.ProcessManager
{
    using System;
    using System.Diagnostics;
    using System.IO;

    using BravaTia.ExtPlatformService.Models.Interface;

    public class LinuxProcessManager : IProcessManager
    {
        public void RunCmd(string cmdPath, string cmdLineArgument)
        {
            var startInfo = new ProcessStartInfo(cmdPath)
            {
                Arguments = cmdLineArgument,
            };

            Process.Start(startInfo);
        }

        public bool IsProcessRunning(string processName, string cmdLineArgument)
        {
            // Linux gives each process's name (at most 15 characters) and its NUL-separated
            // command line under /proc; the first process whose name and command line both match
            // ends the search.
            foreach (var process in Process.GetProcesses())
            {
                string commandLine;
                try
                {
                    if (!process.ProcessName.Equals(processName, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    commandLine = File.ReadAllText($"/proc/{process.Id}/cmdline").Replace('\0', ' ');
                }
                catch (Exception)
                {
                    // The process ended while it was read.
                    continue;
                }

                if (commandLine.Contains(cmdLineArgument, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
