/*
 * Registers the generic configuration as a singleton, either built by the container or built
 * eagerly from a given configuration and returned.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using BravaTia.Infrastructure.GenericConfiguration.Abstractions;

namespace BravaTia.Infrastructure.GenericConfiguration;

public static class DiExtension
{
	public static void AddBravaTiaGenericConfiguration(this IServiceCollection serviceCollection)
	{
		serviceCollection.AddSingleton<IBravaTiaGenericConfiguration, BravaTiaGenericConfiguration>();
	}

	public static IBravaTiaGenericConfiguration AddBravaTiaGenericConfiguration(this IServiceCollection services, IConfiguration configuration)
	{
		// Built now so the caller can read settings during startup, before the service provider
		// exists.
		var service = new BravaTiaGenericConfiguration(configuration);
		services.AddSingleton<IBravaTiaGenericConfiguration>(service);

		return service;
	}
}
