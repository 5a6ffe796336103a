/*
 * Registers the scoped IProcessManager for the current operating system: WinProcessManager on
 * Windows and LinuxProcessManager on any other platform, with the platform check made once at
 * registration.
 */
using System.Runtime.InteropServices;
using Microsoft.Extensions.DependencyInjection;
using BravaTia.ExtPlatformService.Models.Configuration;
using BravaTia.ExtPlatformService.Models.Interface;
using BravaTia.ExtPlatformService.ProcessManager;

namespace BravaTia.ExtPlatformService;

public static class Utils
{
    public static void ConfigurePlatformRelatedServices(IServiceCollection services)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            services.AddScoped<IProcessManager, WinProcessManager>();
        else
            services.AddScoped<IProcessManager, LinuxProcessManager>();
    }
}
