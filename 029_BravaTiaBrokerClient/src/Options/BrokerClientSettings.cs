/*
 * Broker client settings: enabled by default, with producer and consumer configs that default to
 * the request and result topic names shown.
 */
using BravaTia.BrokerClient.Models.Settings;

namespace BravaTia.BrokerClient.Options;

public record BrokerClientSettings
{
    public const string SectionName = "BrokerClient";
    public bool IsEnabled { get; set; } = true;
    public CommandProducerConfig CommandProducerConfig { get; set; } = new(topicName: "broker-commands-request");
    public CommandConsumerConfig CommandConsumerConfig { get; set; } = new(topicName: "broker-commands-results");
}
