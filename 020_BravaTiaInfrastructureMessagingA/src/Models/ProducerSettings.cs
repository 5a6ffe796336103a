using Confluent.Kafka;

namespace BravaTia.Infrastructure.Messaging.Abstractions.Models;

/// <summary>
/// Holder for Kafka producer settings
/// </summary>
public class ProducerSettings
{
    /// <summary>
    /// Unique identifier for the producer
    /// </summary>
    public string Identifier { get; set; } = string.Empty;
    
    /// <summary>
    /// The name of the Kafka topic
    /// </summary>
    public string? TopicName { get; set; } = string.Empty;
    
    /// <summary>
    /// The timeout (in seconds) for the transaction initialization.
    /// </summary>
    public int TransactionInitTimeoutInSeconds { get; set; } = 60;

    /// <summary>
    /// Kafka producer configuration <see cref="ProducerConfig"/>
    /// </summary>
    public ProducerConfig ProducerConfig { get; set; } = new();
}
