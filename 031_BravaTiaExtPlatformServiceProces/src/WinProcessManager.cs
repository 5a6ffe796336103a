/*
 * Starts a program with the given arguments and checks, through the WMI Win32_Process class,
 * whether a process with a given name is running with a given argument text. The name must match
 * whole, ignoring case, while the argument only has to appear somewhere in the full command line.
 */
namespace BravaTia.ExtPlatformService.ProcessManager
{
    using System;
    using System.Diagnostics;
    using System.Management;

    using BravaTia.ExtPlatformService.Models.Interface;

    public class WinProcessManager : IProcessManager
    {
        public void RunCmd(string cmdPath, string cmdLineArgument)
        {
            var startInfo = new ProcessStartInfo(cmdPath)
            {
                WindowStyle = ProcessWindowStyle.Normal,
                Arguments = cmdLineArgument,
            };

            Process.Start(startInfo);
        }

        public bool IsProcessRunning(string processName, string cmdLineArgument)
        {
            using (var searcher = new ManagementClass("Win32_Process"))
            {
                foreach (var queryObj in searcher.GetInstances())
                {
                    var mo = (ManagementObject)queryObj;

                    // Processes for which WMI reports no name or command line are skipped, so they
                    // never count as a match.
                    if (mo == null || mo["Name"] == null || mo["CommandLine"] == null)
                    {
                        continue;
                    }

                    // Both sides are lower-cased, so "App.exe" matches "app.exe".
                    if (!mo["Name"].ToString().ToLower().Equals(processName.ToLower()))
                    {
                        continue;
                    }

                    // This is a substring test, so an argument of "-a" also matches a command line
                    // containing "-all".
                    if (mo["CommandLine"].ToString().Contains(cmdLineArgument, StringComparison.OrdinalIgnoreCase))
                    {
                        // The first match ends the search, and the using block still disposes the
                        // searcher.
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
