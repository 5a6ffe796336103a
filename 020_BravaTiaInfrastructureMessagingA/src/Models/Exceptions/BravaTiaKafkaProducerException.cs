using System;
using System.Runtime.Serialization;

namespace BravaTia.Infrastructure.Messaging.Abstractions.Models.Exceptions;

/// <summary>
/// Thrown if producer produce fails
/// </summary>
[Serializable]
public class BravaTiaKafkaProducerException : Exception
{
    /// <summary>
    /// Initializes an instance of <see cref="BravaTiaKafkaProducerException"/>
    /// </summary>
    public BravaTiaKafkaProducerException()
    {
    }

    /// <summary>
    /// Initializes an instance of <see cref="BravaTiaKafkaProducerException"/>
    /// </summary>
    public BravaTiaKafkaProducerException(string message) : base(message)
    {
    }

    /// <summary>
    /// Initializes an instance of <see cref="BravaTiaKafkaProducerException"/>
    /// </summary>
    protected BravaTiaKafkaProducerException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}
