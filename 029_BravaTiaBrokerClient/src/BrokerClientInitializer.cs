/*
 * Registers two Kafka paths in the service collection. The first is the producer for command
 * requests, bound to a fixed topic, plus the services that send commands. The second is the
 * consumer pipeline for command responses: the consumer, the hosted service that drives it, the
 * handler that caches responses and the reader that serves them. The Identifier strings set here
 * are the names other classes use to pick these instances out of the registered producers and
 * consumers. Bootstrap servers fall back to the generic configuration whenever the settings leave
 * them empty.
 */
using Confluent.Kafka;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using BravaTia.BrokerClient.Interfaces;
using BravaTia.BrokerClient.Models.Settings;
using BravaTia.BrokerClient.Options;
using BravaTia.Infrastructure.GenericConfiguration.Abstractions;
using BravaTia.Infrastructure.Messaging.Abstractions.Consume;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;
using BravaTia.Infrastructure.Messaging.Abstractions.Produce;
using BravaTia.Infrastructure.Messaging.Consume;
using BravaTia.Infrastructure.Messaging.Produce;

namespace BravaTia.BrokerClient;

internal class BrokerClientInitializer
{
    private readonly IServiceCollection _services;
    private readonly IOptions<BrokerClientSettings> _brokerClientSettings;
    private readonly IBravaTiaGenericConfiguration _bravaTiaGenericConfiguration;

    public BrokerClientInitializer(IServiceCollection services,
        IOptions<BrokerClientSettings> brokerClientSettings,
        IBravaTiaGenericConfiguration bravaTiaGenericConfiguration,
        ILogger<BrokerClientInitializer> logger)
    {
        _services = services;
        _brokerClientSettings = brokerClientSettings;
        _bravaTiaGenericConfiguration = bravaTiaGenericConfiguration;
    }

    #region Command

    internal void RegisterBrokerCommandsProducer()
    {
        // Nothing is registered unless both the client-wide flag and the producer flag are on.
        // Once both are on, a missing producer section throws at registration time rather than at
        // first use.
        if (_brokerClientSettings.Value.IsEnabled && _brokerClientSettings.Value.CommandProducerConfig.IsEnabled)
        {
            var producerConfig = _brokerClientSettings.Value.CommandProducerConfig.producerConfig ??
                                throw new Exception("Broker Command Producer config doesn't exist.");

            // This fills the settings object in place before the factory below captures it, so the
            // producer is built with the fallback address.
            if (string.IsNullOrEmpty(producerConfig.BootstrapServers))
                producerConfig.BootstrapServers = _bravaTiaGenericConfiguration.KafkaBootstrapServers;

            // The factory runs on first resolution. The Identifier must stay
            // "BrokerCommandsRequestPublisher", since BrokerHubCommandHandler looks the producer
            // up by that name.
            _services.AddSingleton<IBravaTiaKafkaProducer, BravaTiaKafkaProducer>(serviceProvider =>
            {
                var brokerCommandsRequestPublisher = new ProducerSettings
                {
                    ProducerConfig = producerConfig,
                    TopicName = "broker-commands-request",
                    Identifier = "BrokerCommandsRequestPublisher"
                };

                return new BravaTiaKafkaProducer(brokerCommandsRequestPublisher,
                    serviceProvider.GetRequiredService<ILogger<BravaTiaKafkaProducer>>());
            });

            //Register IBrokerHubCommandProducer for publishing events
            _services.AddScoped<IBrokerHubCommandProducer, BrokerHubCommandProducer>();

            //Register IBrokerHubCommandHandler for handling broker commands
            _services.AddScoped<IBrokerHubCommandHandler, BrokerHubCommandHandler>();
        }
    }

    #endregion

    #region Event

    internal void RegisterCommandResponseConsumer()
    {
        // Unlike the producer path, this does not check the client-wide flag. The section's own
        // IsEnabled is passed into the consumer settings instead, and a missing section throws
        // here.
        var consumerConfig = _brokerClientSettings.Value.CommandConsumerConfig ??
                             throw new Exception("Broker Client Consumer config doesn't exist.");

        if (string.IsNullOrEmpty(consumerConfig.consumerConfig.BootstrapServers))
            consumerConfig.consumerConfig.BootstrapServers = _bravaTiaGenericConfiguration.KafkaBootstrapServers;

        _services.AddSingleton<IBravaTiaKafkaConsumer, BravaTiaKafkaConsumer>(serviceProvider =>
        {
            // "BrokerCommandsResultsConsumer" is the name the background service looks up.
            // TopicNames holds just the single configured topic.
            var brokerCommandConsumerSettings = new ConsumerSettings
            {
                ConsumerConfig = consumerConfig.consumerConfig,
                TopicNames = [consumerConfig.topicName],
                Identifier = "BrokerCommandsResultsConsumer",
                IsEnabled = consumerConfig.IsEnabled
            };

            return new BravaTiaKafkaConsumer(brokerCommandConsumerSettings,
                serviceProvider.GetRequiredService<ILogger<BravaTiaKafkaConsumer>>(),
                new BypassLicenseValidationStrategy());
        });

        _services.AddHostedService<BrokerHubCommandConsumerBackgroundService>();

        _services.AddSingleton<IBrokerHubCommandConsumerHandler, BrokerHubCommandConsumerHandler>();
        _services.AddScoped<IBrokerClientCacheResponse, BrokerClientCacheResponse>();
    }

    #endregion
}
