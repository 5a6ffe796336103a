/*
 * Names the Kafka topic for one producer, with an enable switch that the constructor sets to true
 * and an empty Confluent ProducerConfig for the caller to fill in.
 */
using Confluent.Kafka;

namespace BravaTia.BrokerClient.Models.Settings;

public class CommandProducerConfig {
    public CommandProducerConfig(string topicName) {
        this.TopicName = topicName;
        this.IsEnabled = true;
        this.producerConfig = new ProducerConfig();
    }

    public string TopicName { get; set; }
    /// <summary>
    /// Enable or Disable producer
    /// </summary>
    public bool IsEnabled { get; set; }
    public ProducerConfig producerConfig { get; set; }
}
