namespace BravaTia.Infrastructure.Messaging.Abstractions.Models;

/// <summary>
/// Represents a null type for Kafka message value
/// </summary>
public class NullKafkaMessageValue
{
    /// <summary>
    /// Instance of <see cref="NullKafkaMessageValue"/> 
    /// </summary>
    public static NullKafkaMessageValue Value => new();
}
