using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace BravaTia.CloudBrokerAgent.Helpers.Extensions.ChromeExtention
{
    /// <summary>
    /// Provides helper methods to dynamically locate Google Chrome or Chromium executables across platforms.
    /// Useful for extensions and applications that need to detect available Chromium-based browsers.
    /// </summary>
    public static class ChromePathResolver
    {
        /// <summary>
        /// Finds the Chrome executable path on the current operating system.
        /// Automatically detects Windows, Linux, or macOS and returns the appropriate Chrome path.
        /// </summary>
        /// <returns>The full path to Chrome executable, or empty string if not found.</returns>
        public static string GetChromeExecutablePath()
        {
            // Checks run in a fixed order and the first matching platform wins; any other platform
            // yields an empty string rather than throwing.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return GetChromeExecutablePathForWindows();
            }

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                return GetChromeExecutablePathForLinux();
            }

            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                return GetChromeExecutablePathForMacOS();
            }

            return string.Empty;
        }

        /// <summary>
        /// Finds Chrome executable path on Windows by querying registry and checking common locations.
        /// </summary>
        /// <returns>The full path to Chrome executable, or empty string if not found.</returns>
        [SupportedOSPlatform("windows")]
        public static string GetChromeExecutablePathForWindows()
        {
            // First try registry lookup
            string[] registryPaths = new[]
            {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe",
                @"SOFTWARE\Google\Chrome\BLBeacon",
                @"SOFTWARE\WOW6432Node\Google\Chrome\BLBeacon"
            };

            // Registry keys are tried in order: App Paths entries carry the executable path as
            // their default value, BLBeacon entries only carry a version.
            foreach (var registryPath in registryPaths)
            {
                // Any failure opening or reading a key is swallowed so the next key, and finally
                // the folder fallback, still gets a chance.
                try
                {
                    using (var registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryPath))
                    {
                        if (registryKey != null)
                        {
                            // The default value is preferred; the "version" value is read only
                            // when no default string exists, which is the BLBeacon case.
                            var path = registryKey.GetValue("") as string ?? registryKey.GetValue("version") as string;

                            if (!string.IsNullOrEmpty(path))
                            {
                                // For BLBeacon, we need to find the installation path
                                if (registryPath.Contains("BLBeacon"))
                                {
                                    // A BLBeacon hit proves Chrome is registered but gives no
                                    // path, so the path is rebuilt under Program Files and must
                                    // still pass the File.Exists check below.
                                    var programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                                    path = Path.Combine(programFiles, "Google", "Chrome", "Application", "chrome.exe");
                                }

                                // A registered path is returned only if the file is actually
                                // there, so stale registry entries fall through to the next key.
                                if (File.Exists(path))
                                {
                                    return path;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Continue to next registry path
                }
            }

            // Fallback: check common installation locations
            return GetChromePathFromCommonLocationsWindows();
        }

        /// <summary>
        /// Finds Chrome/Chromium executable path on Linux using multiple detection strategies.
        /// </summary>
        /// <returns>The full path to Chrome/Chromium executable, or empty string if not found.</returns>
        [SupportedOSPlatform("linux")]
        public static string GetChromeExecutablePathForLinux()
        {
            // Strategy 1: Use 'which' command to find in PATH
            var chromePath = GetChromeFromPathLinux();
            // PATH lookup runs first, so a user's own PATH choice wins over the fixed locations
            // below.
            if (!string.IsNullOrEmpty(chromePath))
            {
                return chromePath;
            }

            // Strategy 2: Check common installation locations
            var commonPaths = new[]
            {
                "/usr/bin/google-chrome",
                "/usr/bin/google-chrome-stable",
                "/usr/bin/chromium",
                "/usr/bin/chromium-browser",
                "/opt/google/chrome/chrome",
                "/opt/google/chrome/google-chrome",
                "/snap/bin/chromium",
                "/var/lib/snapd/snap/bin/chromium",
                "/usr/local/bin/google-chrome",
                "/usr/local/bin/chromium",
                "/usr/local/bin/chromium-browser"
            };

            // Order matters: Google Chrome paths come before Chromium, and /usr/bin before /opt,
            // snap and /usr/local; the first existing file wins.
            foreach (var commonPath in commonPaths)
            {
                if (File.Exists(commonPath))
                {
                    return commonPath;
                }
            }

            // Strategy 3: Check Flatpak installations
            var flatpakPath = GetChromeFromFlatpak();
            // Flatpak is tried last because its result is a launch command, not a file path.
            if (!string.IsNullOrEmpty(flatpakPath))
            {
                return flatpakPath;
            }

            // No Chrome/Chromium found
            return string.Empty;
        }

        /// <summary>
        /// Finds Chrome executable path on macOS using common locations and 'which' command.
        /// </summary>
        /// <returns>The full path to Chrome executable, or empty string if not found.</returns>
        public static string GetChromeExecutablePathForMacOS()
        {
            // Check standard macOS application path
            var commonPaths = new[]
            {
                "/Applications/Google Chrome.app/Contents/MacOS/Google Chrome",
                "/Applications/Chromium.app/Contents/MacOS/Chromium",
                "/usr/local/bin/google-chrome",
                "/usr/local/bin/chromium"
            };

            // On macOS the fixed bundle paths are checked before PATH, the reverse of the Linux
            // order.
            foreach (var commonPath in commonPaths)
            {
                if (File.Exists(commonPath))
                {
                    return commonPath;
                }
            }

            // Try using 'which' command to find in PATH
            var whichResult = GetChromeFromPathUnix("google-chrome");
            if (!string.IsNullOrEmpty(whichResult))
            {
                return whichResult;
            }

            whichResult = GetChromeFromPathUnix("chromium");
            if (!string.IsNullOrEmpty(whichResult))
            {
                return whichResult;
            }

            return string.Empty;
        }

        /// <summary>
        /// Searches for Chrome/Chromium executable in PATH on Linux.
        /// </summary>
        /// <returns>The full path to Chrome/Chromium executable, or empty string if not found.</returns>
        private static string GetChromeFromPathLinux()
        {
            // Try common executable names
            var executableNames = new[]
            {
                "google-chrome",
                "google-chrome-stable",
                "chromium",
                "chromium-browser"
            };

            // Names are tried in order, so google-chrome beats chromium when both are on PATH.
            foreach (var executableName in executableNames)
            {
                var path = GetChromeFromPathUnix(executableName);
                if (!string.IsNullOrEmpty(path))
                {
                    return path;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Uses 'which' command on Unix systems to locate an executable in PATH.
        /// </summary>
        /// <param name="executableName">The name of the executable to find.</param>
        /// <returns>The full path to the executable, or empty string if not found.</returns>
        private static string GetChromeFromPathUnix(string executableName)
        {
            // Any failure starting the process, such as "which" being absent, yields an empty
            // string instead of an exception.
            try
            {
                var processStartInfo = new ProcessStartInfo
                {
                    FileName = "which",
                    Arguments = executableName,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };

                using (var process = Process.Start(processStartInfo))
                {
                    if (process != null)
                    {
                        // Output is read fully before WaitForExit so the redirected pipe cannot
                        // fill and block the child.
                        var output = process.StandardOutput.ReadToEnd().Trim();
                        process.WaitForExit();

                        // All three checks are required: a zero exit code, non-blank output and an
                        // existing file at that exact path.
                        if (process.ExitCode == 0 && !string.IsNullOrWhiteSpace(output) && File.Exists(output))
                        {
                            return output;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Ignore errors and return empty string
            }

            return string.Empty;
        }

        /// <summary>
        /// Checks for Chrome/Chromium installed via Flatpak on Linux.
        /// </summary>
        /// <returns>The Flatpak Chrome path or empty string if not found.</returns>
        private static string GetChromeFromFlatpak()
        {
            // Failures, including a missing flatpak binary, are swallowed and reported as an empty
            // string.
            try
            {
                var processStartInfo = new ProcessStartInfo
                {
                    FileName = "flatpak",
                    Arguments = "list --app --columns=application",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };

                using (var process = Process.Start(processStartInfo))
                {
                    if (process != null)
                    {
                        // Read before waiting so a long app list cannot block on a full pipe.
                        var output = process.StandardOutput.ReadToEnd();
                        process.WaitForExit();

                        if (process.ExitCode == 0 && !string.IsNullOrWhiteSpace(output))
                        {
                            var lines = output.Split('\n');
                            foreach (var line in lines)
                            {
                                // The first listed application ID containing "chrome" in any case
                                // wins; later matches are ignored.
                                if (line.Contains("chrome", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Extract the Flatpak app ID
                                    var parts = line.Split('\t');
                                    if (parts.Length > 0)
                                    {
                                        var appId = parts[0].Trim();
                                        // This returns a command line, not a path, so File.Exists
                                        // on the result is false and callers must run it through a
                                        // shell-style launcher.
                                        return $"flatpak run {appId}";
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Flatpak not available
            }

            return string.Empty;
        }

        /// <summary>
        /// Fallback method to check common Chrome installation locations on Windows.
        /// </summary>
        /// <returns>The Chrome executable path or empty string if not found.</returns>
        private static string GetChromePathFromCommonLocationsWindows()
        {
            // Machine-wide installs are checked before the per-user LocalApplicationData install.
            var commonLocations = new[]
            {
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Google", "Chrome", "Application", "chrome.exe"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Google", "Chrome", "Application", "chrome.exe"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Google", "Chrome", "Application", "chrome.exe")
            };

            foreach (var location in commonLocations)
            {
                if (File.Exists(location))
                {
                    return location;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets Chrome executable path by searching the directories listed in the PATH environment variable.
        /// </summary>
        /// <returns>The Chrome executable path or empty string if not found.</returns>
        public static string GetChromeFromEnvironmentLinux()
        {
            var path = Environment.GetEnvironmentVariable("PATH");
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            // Entries are split on ':' only, so this lookup suits Unix-style PATH values.
            var pathDirectories = path.Split(':');
            var executableNames = new[] { "google-chrome", "google-chrome-stable", "chromium", "chromium-browser" };

            // Directories are walked in PATH order and each is checked for every name before
            // moving on, matching how a shell resolves commands.
            foreach (var directory in pathDirectories)
            {
                if (string.IsNullOrWhiteSpace(directory))
                    continue;

                foreach (var executableName in executableNames)
                {
                    var fullPath = Path.Combine(directory.Trim(), executableName);
                    if (File.Exists(fullPath))
                    {
                        return fullPath;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Checks if Chrome is available in the system using package manager info.
        /// </summary>
        /// <returns>True if Chrome is installed via package manager, false otherwise.</returns>
        public static bool IsChromeInstalledViaPackageManager()
        {
            // Each package manager is queried in turn; a manager that is missing or fails yields
            // empty output, so the check moves on to the next.
            try
            {
                // Check dpkg for Debian/Ubuntu-based systems
                if (RunCommand("dpkg", "-l").Contains("chrome", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                // Check rpm for RedHat-based systems
                if (RunCommand("rpm", "-qa").Contains("chrome", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                // Check pacman for Arch-based systems
                if (RunCommand("pacman", "-Q").Contains("chrome", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                // Package manager check failed
            }

            return false;
        }

        /// <summary>
        /// Executes a command and returns the output.
        /// </summary>
        /// <param name="command">The command to execute.</param>
        /// <param name="arguments">Command arguments.</param>
        /// <returns>Command output or empty string on failure.</returns>
        private static string RunCommand(string command, string arguments)
        {
            try
            {
                var processStartInfo = new ProcessStartInfo
                {
                    FileName = command,
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };

                using (var process = Process.Start(processStartInfo))
                {
                    if (process != null)
                    {
                        var output = process.StandardOutput.ReadToEnd();
                        process.WaitForExit();

                        // Output is discarded on a non-zero exit code, so callers see failure and
                        // "nothing found" alike as an empty string.
                        if (process.ExitCode == 0)
                        {
                            return output.Trim();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Command execution failed
            }

            return string.Empty;
        }
    }
}
