using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Serilog;

namespace BravaTia.ExtPlatformService
{
    public class Program
    {
        private static int Main(string[] args)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                return RunWindows(args);

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                return RunLinux(args);

            Log.ForContext<Program>().Fatal("Unsupported platform");
            return 1;
        }

        private static int RunWindows(string[] args)
        {
            if (!Debugger.IsAttached && !args.Contains("--console"))
            {
                var path = Process.GetCurrentProcess().MainModule?.FileName;
                if (path != null)
                {
                    var dir = Path.GetDirectoryName(path);
                    Directory.SetCurrentDirectory(dir); //set the current directory explicitly
                }
            }

            SetLogger();
            Log.ForContext<Program>().Information("Starting web host");
            try
            {
                var builder = CreateHostBuilder(args.Where(arg => arg != "--console").ToArray());

                var host = !Debugger.IsAttached && !args.Contains("--console")
                    ? builder.UseWindowsService().Build()
                    : builder.Build();

                host.Run();

                return 0;
            }
            catch (Exception ex)
            {
                Log.ForContext<Program>().Fatal(ex, "Host terminated unexpectedly");
                return 1;
            }
            finally
            {
                Log.CloseAndFlush();
            }
        }

        private static int RunLinux(string[] args)
        {
            try
            {
                SetLogger();
                Log.ForContext<Program>().Information("Starting web host");
                CreateHostBuilder(args).Build().Run();
                
                return 0;
            }
            catch (Exception ex)
            {
                Log.ForContext<Program>().Fatal(ex, "Host terminated unexpectedly");
                return 1;
            }
            finally
            {
                Log.CloseAndFlush();
            }
        }

        static void SetLogger()
        {
            var logFilePath = Path.Combine(Directory.GetCurrentDirectory(), "log", "BravaTia.Service.Log.txt");
            var configuration = new ConfigurationBuilder()
                .AddJsonFile("appsettings.json", optional: false, reloadOnChange: true)
                #if DEBUG
                    .AddJsonFile("appsettings.develop.json", optional: true, reloadOnChange: true)
                #endif
                .Build();
            Log.Logger = new LoggerConfiguration().ReadFrom
                .Configuration(configuration)
                .Enrich.FromLogContext()
                .CreateLogger();
        }

        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .UseSerilog()
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    webBuilder.UseStartup<Startup>();
                    webBuilder.UseKestrel();
                })
                .ConfigureLogging((hostingContext, logging) =>
                {
                })
                .ConfigureAppConfiguration((context, config) =>
                {
                });
    }
}
