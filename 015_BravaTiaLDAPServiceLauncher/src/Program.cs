/*
 * Hides the launcher's console window, then opens a browser on the service-config web page.
 * Protocol and port come from a JSON file in the working directory, and the host from a second
 * JSON config, falling back to this machine's fully qualified name. If the first file is missing,
 * or either file fails to parse or lacks a needed value, a fixed http URL on port 7026 is opened
 * through cmd instead. Any remaining failure is swallowed, so the process exits silently.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;

namespace BravaTia.LDAP.Service.Launcher
{
    class Program
    {
        /// <summary>
        /// Zero is the nCmdShow value that makes ShowWindow hide the window.
        /// </summary>
        const int SwHide = 0;

        [DllImport("kernel32.dll")]
        static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        static void Main(string[] args)
        {
            // hide the console window
            try
            {
                ShowWindow(GetConsoleWindow(), SwHide);

                var appConfigPath = Path.Combine(Directory.GetCurrentDirectory(), $"kestrel.config");

                string url;

                if (File.Exists(appConfigPath))
                {
                    try
                    {
                        var config = JObject.Parse(ReadFileContent(appConfigPath));

                        // These casts throw if a key is missing or can't be converted, which sends
                        // control to the fallback URL below.
                        int port = (int)config["Port"];
                        bool useSsl = (bool)config["UseSsl"];

                        string protocol = "http";
                        if (useSsl)
                            protocol = "https";

                        var mapperConfigPath = "BravaTia.Ldap.Service.config";
                        var mapper = JObject.Parse(ReadFileContent(mapperConfigPath));

                        var host = mapper["LdapServiceHost"]?.ToObject<string>();

                        if (!string.IsNullOrEmpty(host))
                            host = host.Replace("https://", string.Empty).Replace("http://", string.Empty).ToLowerInvariant();
                        else
                            host = GetFullyQualifiedDomainName();

                        url = $"{protocol}://{host}:{port}/#/service-config?showLoginDialogIfNeeded=true";

                        // UseShellExecute lets the operating system open the URL in the default
                        // browser.
                        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                    }
                    catch (Exception)
                    {
                        url = "http://" + GetFullyQualifiedDomainName() + ":7026/#/service-config?showLoginDialogIfNeeded=true";

                        // Runs "start" through cmd with no window, so the URL opens without shell
                        // execute.
                        Process.Start(new ProcessStartInfo("cmd", "/c start " + url) { CreateNoWindow = true });
                    }
                }
                else
                {
                    url = "http://" + GetFullyQualifiedDomainName() + ":7026/#/service-config?showLoginDialogIfNeeded=true";

                    Process.Start(new ProcessStartInfo("cmd", "/c start " + url) { CreateNoWindow = true });
                }
            }
            catch
            {

            }

            return;
        }

        private static string ReadFileContent(string path)
        {
            return File.ReadAllText(path, Encoding.UTF8);
        }

        private static string GetFullyQualifiedDomainName()
        {
            try
            {
                var properties = IPGlobalProperties.GetIPGlobalProperties();
                // Example: host "PC1" with domain "corp.local" gives "pc1.corp.local", and an
                // empty domain gives "pc1".
                return string.IsNullOrWhiteSpace(properties.DomainName) ? properties.HostName.ToLowerInvariant() : $"{properties.HostName}.{properties.DomainName}".ToLowerInvariant();
            }
            catch (Exception)
            {
                // If the network properties can't be read, the bare machine name is used instead.
                return Environment.MachineName.ToLowerInvariant();
            }
        }
    }
}
