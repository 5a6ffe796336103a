/*
 * Registers an options type T bound to a configuration section, plus a singleton
 * IWritableOptions<T> that can write edits back to a JSON file under the content root. The factory
 * runs only when the writable options are first resolved, and it passes the section key and file
 * name captured here into WritableOptions.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BravaTia.ExtPlatformService.Common.Configuration;

public static class ServiceCollectionExtensions
{
	public static void ConfigureWritable<T>(this IServiceCollection services, IConfigurationSection section, string file = "appsettings.json") where T : class, new()
	{
		services.Configure<T>(section);
		services.AddSingleton<IWritableOptions<T>>(provider =>
		{
			// The cast requires the registered IConfiguration to be an IConfigurationRoot, or it
			// throws InvalidCastException; Update needs the root so it can call Reload.
			var configuration = (IConfigurationRoot)provider.GetService<IConfiguration>();
			var environment = provider.GetService<IHostEnvironment>();
			var options = provider.GetService<IOptionsMonitor<T>>();
			return new WritableOptions<T>(environment, options, configuration, section.Key, file);
		});
	}
}
