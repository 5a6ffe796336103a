namespace BravaTia.Infrastructure.Messaging.Abstractions.Models;

/// <summary>
/// Represents a null type for Kafka message key
/// </summary>
public class NullKafkaMessageKey
{
    /// <summary>
    /// Instance of <see cref="NullKafkaMessageKey"/> 
    /// </summary>
    public static NullKafkaMessageKey Value => new();
}
