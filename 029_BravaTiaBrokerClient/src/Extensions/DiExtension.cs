/*
 * Registers the broker client in a service collection. It first adds generic configuration,
 * distributed caching and the BrokerClient configuration section as options. It then builds a
 * provider from the registrations made so far, to read those settings and a logger. These feed
 * BrokerClientInitializer, which registers the command producer and the result consumer. The
 * collection is returned for chaining.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using BravaTia.BrokerClient.Options;
using BravaTia.Infrastructure.Caching;
using BravaTia.Infrastructure.GenericConfiguration;
using Serilog;

namespace BravaTia.BrokerClient.Extensions;

public static class DiExtension
{
	/// <summary>
	/// Injects the dependencies of the nuget. Also, the messaging broker publisher is injected.
	/// </summary>
	/// <param name="serviceCollection"></param>
	/// <param name="configuration"></param>
	/// <returns></returns>
	public static IServiceCollection AddBrokerClient(this IServiceCollection serviceCollection,
		IConfiguration configuration)
	{
		//DEPENDENT SERVICES
		AddDependentServices(serviceCollection, configuration);

		//SERVICE PROVIDER
		var serviceProvider = serviceCollection.BuildServiceProvider();

		//SETTINGS
		var brokerClientSettings = serviceProvider.GetRequiredService<IOptions<BrokerClientSettings>>();

		// A disabled client only logs a warning and registration goes on. The producer and
		// consumer flags below are still checked on their own.
		if (!brokerClientSettings.Value.IsEnabled)
		{
			Log.Warning("Broker Client is being used for BrokerHub");
		}

		//GENERIC CONFIGURATION
		var genericConfiguration = new BravaTiaGenericConfiguration(configuration);

		var brokerClientInitializer = new BrokerClientInitializer(
			serviceCollection,
			brokerClientSettings,
			genericConfiguration,
			serviceProvider.GetRequiredService<ILogger<BrokerClientInitializer>>());


		// Producer and consumer are independent: either, both or neither may be registered.
		if (brokerClientSettings.Value.CommandProducerConfig.IsEnabled)
            brokerClientInitializer.RegisterBrokerCommandsProducer();

        if (brokerClientSettings.Value.CommandConsumerConfig.IsEnabled)
            brokerClientInitializer.RegisterCommandResponseConsumer();

        return serviceCollection;
	}

	/// <summary>
	/// This must run before the provider is built, because the settings read right after come from
	/// the BrokerClient section registered here.
	/// </summary>
	private static void AddDependentServices(IServiceCollection serviceCollection, IConfiguration configuration)
	{
		//GENERIC CONFIGURATION
		serviceCollection.AddBravaTiaGenericConfiguration();

		//CACHING
		serviceCollection.AddDistributedCaching(configuration);		

		//OPTIONS
		serviceCollection.Configure<BrokerClientSettings>(configuration.GetSection("BrokerClient"));
	}
}
