/*
 * Starts the LDAP service as an ASP.NET Core web host and picks how to run it from the operating
 * system. A static constructor reads SaasMode from a freshly built LdapServiceAppConfig to
 * configure NLog, so the logger exists before Main runs. Main logs the assembly version and calls
 * RunWindows or RunLinux. On Windows the host runs in the console or as a service; on Linux it
 * runs in the foreground. Both paths build the host through CreateWebHostBuilder, and each level
 * catches and logs exceptions instead of rethrowing them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using NLog;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Service.Infrastructure;

namespace BravaTia.Ldap.Service
{
    public class Program
    {
        private static readonly Logger Logger;

        /// <summary>
        /// Runs before Main, so the config is read here from the default path without the host's
        /// configuration pipeline.
        /// </summary>
        static Program()
        {
            var appConfig = new LdapServiceAppConfig(new LdapServiceConfigPath());
            Logger = LogHelper.ConfigureNLog(appConfig.SaasMode).GetCurrentClassLogger();
        }

        public static void Main(string[] args)
        {
            try
            {
                Logger.Debug($"Start BravaTia.Ldap.Service, version {Assembly.GetExecutingAssembly().GetName().Version}");
                // The two platform checks are independent ifs; on any other platform neither runs
                // and Main returns after the log line.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    RunWindows(args);
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                    RunLinux(args);
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so Main still returns normally.
                Logger.Error(e, "Error in Main method of Ldap Service.");
            }
        }

        private static void RunWindows(string[] args)
        {
            try
            {
                Logger.Info("Start BravaTia.Ldap.Service on Windows Platform");

                // Either an attached debugger or a --console argument selects foreground mode;
                // anything else is treated as a service start.
                var debugMode = Debugger.IsAttached || args.Contains("--console");
                if (!debugMode)
                {
                    // As a service the process may start in another working directory, so it
                    // switches to the executable's folder to make relative paths resolve there.
                    var pathToExe = Process.GetCurrentProcess().MainModule.FileName;
                    var pathToContentRoot = Path.GetDirectoryName(pathToExe);
                    Directory.SetCurrentDirectory(pathToContentRoot);
                }

                var configFactory = new LdapServiceConfigFactory();
                // The --console flag is stripped before the arguments reach the web host builder.
                var builder = CreateWebHostBuilder(args.Where(arg => arg != "--console").ToArray(), configFactory, new BravaTia.Ldap.Service.Infrastructure.LdapServiceConfigPath());
                var host = builder.Build();

                if (debugMode)
                {
                    host.Run();
                }
                else
                {
                    // running as service
                    host.RunAsCustomService();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, $"Error in RunWindows method of Ldap Service, while trying to run on Windows Platform");
            }
        }

        private static void RunLinux(string[] args)
        {
            try
            {
                Logger.Info("Start BravaTia.Ldap.Service on Linux Platform");

                var configFactory = new LdapServiceConfigFactory();
                // Linux passes the arguments unfiltered and keeps the current working directory.
                var builder = CreateWebHostBuilder(args, configFactory, new BravaTia.Ldap.Service.Infrastructure.LdapServiceConfigPath());
                var host = builder.Build();

                host.Run();
            }
            catch (Exception e)
            {
                Logger.Error(e, $"Error in RunLinux method of Ldap Service, while trying to run on Linux Platform");
            }
        }

        /// <summary>
        /// Registrations from DiBinder.Bind are added through the builder before Startup's own
        /// ConfigureServices runs.
        /// </summary>
        public static IWebHostBuilder CreateWebHostBuilder(string[] args, ILdapServiceConfigFactory configFactory, Infrastructure.LdapServiceConfigPath configPath)
        {
            return WebHost.CreateDefaultBuilder(args)
                .UseStartup<Startup>()
                .ConfigureServices(s => DiBinder.Bind(s, configPath))
                .ConfigureKestrel(configFactory);
        }
    }
}
