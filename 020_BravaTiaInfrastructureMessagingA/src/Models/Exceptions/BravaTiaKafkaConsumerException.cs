using System;
using System.Runtime.Serialization;

namespace BravaTia.Infrastructure.Messaging.Abstractions.Models.Exceptions;

/// <summary>
/// Thrown if something goes wrong while consuming the kafka message
/// </summary>
[Serializable]
public class BravaTiaKafkaConsumerException : Exception
{
    /// <summary>
    /// Initializes an instance of <see cref="BravaTiaKafkaConsumerException"/>
    /// </summary>
    public BravaTiaKafkaConsumerException()
    {
    }

    /// <summary>
    /// Initializes an instance of <see cref="BravaTiaKafkaConsumerException"/>
    /// </summary>
    /// <param name="message">Error message</param>
    public BravaTiaKafkaConsumerException(string? message) : base(message)
    {
    }

    /// <summary>
    /// Initializes an instance of <see cref="BravaTiaKafkaConsumerException"/>
    /// </summary>
    protected BravaTiaKafkaConsumerException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}
