/*
 * Checks the broker client's round trip in one DI scope: a command is produced, a reply for it is
 * handed to the consumer handler as if read from Kafka, and the cached reply can be read only
 * once. The configuration points the cache at Redis and Kafka at a local bootstrap address, and
 * librdkafka's in-process mock cluster stands in for the broker.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BravaTia.BrokerClient.Extensions;
using BravaTia.BrokerClient.Interfaces;
using BravaTia.BrokerClient.Models.Enums;
using BravaTia.BrokerClient.Models.NewBrokerCommand.Response;
using BravaTia.BrokerClient.Options;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;
using BravaTia.Shared.Public.Enums;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Libraries.Tests.Infrastructure;

public class BrokerClientTests
{
    [Fact]
    public async Task BrokerClient_ProducesACommand_AndAReplyCachedByTheConsumerHandlerIsCollectedOnce()
    {
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Redis:ConnectionString"] = "127.0.0.1:6379",
            ["Infrastructure:KafkaBootstrapServers"] = "127.0.0.1:9092",
        }).Build();
        var services = new ServiceCollection().AddLogging().AddSingleton<IConfiguration>(configuration);
        // No Kafka broker can be had: librdkafka's mock cluster takes the command.
        services.PostConfigure<BrokerClientSettings>(s => s.CommandProducerConfig.producerConfig.Set("test.mock.num.brokers", "1"));
        using var scope = services.AddBrokerClient(configuration).BuildServiceProvider().CreateScope();
        var commandId = System.Guid.NewGuid().ToString();

        await scope.ServiceProvider.GetRequiredService<IBrokerHubCommandProducer>().ProduceCommand(commandId, BrokerCommands.Status,
            "", "user", "ws", "", CheckoutPolicy.None, "", "tenant", LicenseServerId: 1);

        // The reply carries only the command id; the metadata's type name tells the handler to
        // read it as EnableLacResponse, and the tenant scopes the cached entry.
        await scope.ServiceProvider.GetRequiredService<IBrokerHubCommandConsumerHandler>().HandleCommandResponseAsync(
            "{\"Id\":\"" + commandId + "\"}", new BravaTiaMessageMetadata("tenant", typeOfMessage: typeof(EnableLacResponse).FullName), CancellationToken.None);
        var reader = scope.ServiceProvider.GetRequiredService<IBrokerClientCacheResponse>();
        Assert.Equal(commandId, Assert.IsType<EnableLacResponse>(await reader.GetResponseAsync("tenant", commandId)).Id);
        // A second read for the same id yields an ErrorResponse, so a cached reply is handed out
        // only once.
        Assert.Equal("ErrorResponse", (await reader.GetResponseAsync("tenant", commandId)).GetType().Name);
    }
}
