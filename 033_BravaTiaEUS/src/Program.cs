/*
 * Starts the web host, running it as a Windows service unless a debugger is attached or --console
 * is passed. In service mode the working directory moves to the executable's folder before the
 * host is built, because the content root is taken from the current directory. Kestrel listens on
 * the configured port on all addresses and adds HTTPS only when the config reports a valid
 * certificate setup.
 */
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Hosting.WindowsServices;
using BravaTia.Shared.Config;
using BravaTia.Shared.DI;

namespace BravaTia.EUS
{
    public class Program
    {
        public static void Main(string[] args)
        {
            // For example, 'app.exe --console' gives false, so the directory is left as is and no
            // service lifetime is added.
            var windowsService = !System.Diagnostics.Debugger.IsAttached && !args.Contains("--console");

            if (windowsService)
            {
                var modulePath = System.Diagnostics.Process.GetCurrentProcess().MainModule?.FileName;
                if (modulePath != null)
                {
                    var path = System.IO.Path.GetDirectoryName(modulePath);
                    System.IO.Directory.SetCurrentDirectory(path);
                }
            }

            var builder = CreateHostBuilder(args);

            // On other platforms the flag still moves the working directory, but the host keeps
            // the default console lifetime.
            if (windowsService && RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                builder = builder.UseWindowsService();
            }

            var host = builder.Build();
            host.Run();
        }

        private static IHostBuilder CreateHostBuilder(string[] args)
        {
            // A Config is built directly because no service container exists yet while the host
            // and Kestrel options are being set up.
            IConfig appConfig = new Config();
            return Host.CreateDefaultBuilder(args)
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    webBuilder
                        .UseStartup<Startup>()
                        .UseContentRoot(System.IO.Directory.GetCurrentDirectory())
                        .ConfigureKestrel(options =>
                        {
                            options.ListenAnyIP(appConfig.Port, listenOptions =>
                            {
                                if (appConfig.HasValidSslConfig)
                                {
                                    listenOptions.UseHttps(appConfig.CertificatePath, appConfig.CertificatePassword);
                                }
                            });
                        });
                });
        }
    }
}
