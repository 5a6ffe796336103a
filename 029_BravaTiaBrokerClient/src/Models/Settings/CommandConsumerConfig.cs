/*
 * Names the Kafka topic for one consumer, with an enable switch that the constructor sets to true
 * and an empty Confluent ConsumerConfig for the caller to fill in.
 */
using Confluent.Kafka;

namespace BravaTia.BrokerClient.Models.Settings;

public class CommandConsumerConfig {
    public CommandConsumerConfig(string topicName) {
        this.topicName = topicName;
        this.IsEnabled = true;
        this.consumerConfig = new ConsumerConfig();
    }


    public string topicName { get; set; }
    /// <summary>
    /// Enable or Disable consumer
    /// </summary>
    public bool IsEnabled { get; set; }
    public ConsumerConfig consumerConfig { get; set; }
}
