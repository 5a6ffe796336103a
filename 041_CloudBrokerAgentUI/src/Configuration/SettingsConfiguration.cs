/*
 * Registers the API and Chrome settings as options read from configuration, for services that take
 * IOptions<ApiSettings> or IOptions<ChromeSettings>.
 */
using CloudBrokerAgentUI.Core.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace CloudBrokerAgentUI.Configuration;

public static class SettingsConfiguration
{
    /// <summary>Binds the appsettings.json sections the services read.</summary>
    public static void ConfigureSettings(IServiceCollection services, IConfiguration configuration)
    {
        // nameof makes each section key the class name, so renaming a class changes the section it
        // reads.
        services.Configure<ApiSettings>(configuration.GetSection(nameof(ApiSettings)));
        services.Configure<ChromeSettings>(configuration.GetSection(nameof(ChromeSettings)));
    }
}
