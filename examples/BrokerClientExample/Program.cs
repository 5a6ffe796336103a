// Example for the libraries that no program of the code base calls: AddBrokerClient registers the
// generic configuration (004/006), the distributed cache (003) and the Kafka command producer and
// response consumer (020/023). The example caches and reads a value through the memory cache and
// the Redis cache, then produces one broker command. No Kafka broker can be had here: the producer
// settings carry librdkafka's mock cluster (Example:ProducerConfigExtras). The response consumer
// is registered as a hosted service, which only a host runs; this console does not start it, and
// hands one reply to the consumer's handler itself.
using BravaTia.BrokerClient.Extensions;
using BravaTia.BrokerClient.Interfaces;
using BravaTia.BrokerClient.Models.Enums;
using BravaTia.BrokerClient.Models.NewBrokerCommand.Response;
using BravaTia.BrokerClient.Options;
using BravaTia.Infrastructure.Caching.Services.Interfaces;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;
using BravaTia.Shared.Public.Enums;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Text.Json;

var configuration = new ConfigurationBuilder()
    .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))
    .AddEnvironmentVariables()
    .Build();
var tenantId = configuration["Example:TenantId"];

// Without a Redis connection string the same registration falls back to the memory cache.
var memoryConfiguration = new ConfigurationBuilder()
    .AddConfiguration(configuration)
    .AddInMemoryCollection(new Dictionary<string, string> { ["Redis:ConnectionString"] = "" })
    .Build();
await CacheRoundTrip(Register(memoryConfiguration));

var provider = Register(configuration);
await CacheRoundTrip(provider);

using (var scope = provider.CreateScope())
{
    var commandId = Guid.NewGuid().ToString();
    await scope.ServiceProvider.GetRequiredService<IBrokerHubCommandProducer>().ProduceCommand(commandId,
        BrokerCommands.Status, "", "example-user", "example-workstation", "", CheckoutPolicy.None, "", tenantId,
        LicenseServerId: 1);
    Console.WriteLine($"broker command {commandId} ({BrokerCommands.Status}) produced for tenant {tenantId}");

    // What the response consumer does with a BrokerHub reply (no broker sends one here): the handler
    // caches it under tenant and command id, and the reader collects it once.
    await scope.ServiceProvider.GetRequiredService<IBrokerHubCommandConsumerHandler>().HandleCommandResponseAsync(
        JsonSerializer.Serialize(new EnableLacResponse { Id = commandId }),
        new BravaTiaMessageMetadata(tenantId, typeOfMessage: typeof(EnableLacResponse).FullName), CancellationToken.None);
    var response = await scope.ServiceProvider.GetRequiredService<IBrokerClientCacheResponse>().GetResponseAsync(tenantId, commandId);
    Console.WriteLine($"response to {commandId} collected from the cache: {response.GetType().Name}");
}

IServiceProvider Register(IConfiguration config)
{
    var services = new ServiceCollection();
    services.AddSingleton(config);
    services.AddLogging(logging => logging.AddConsole().SetMinimumLevel(LogLevel.Warning));
    services.PostConfigure<BrokerClientSettings>(settings =>
    {
        foreach (var (key, value) in config.GetSection("Example:ProducerConfigExtras").Get<Dictionary<string, string>>() ?? new())
            settings.CommandProducerConfig.producerConfig.Set(key, value);
    });
    services.AddBrokerClient(config);
    return services.BuildServiceProvider();
}

async Task CacheRoundTrip(IServiceProvider services)
{
    var cache = services.GetRequiredService<IDistributedCacheService>();
    var store = services.GetRequiredService<IDistributedCache>().GetType().Name;
    var key = "example:" + Guid.NewGuid().ToString("N");
    await cache.SetAsync(key, new { Tenant = tenantId, At = DateTime.UtcNow }, 5);
    var read = await cache.GetAndRemoveAsync<Dictionary<string, object>>(key);
    Console.WriteLine($"{store}: cached and read back {key} -> tenant {read["Tenant"]}; after removal: {await cache.GetAsync<object>(key) ?? "none"}");
}
