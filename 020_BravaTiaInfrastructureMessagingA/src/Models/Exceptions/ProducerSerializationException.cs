using System;
using System.Runtime.Serialization;

namespace BravaTia.Infrastructure.Messaging.Abstractions.Models.Exceptions;

/// <summary>
/// Serialization exception
/// </summary>
[Serializable]
public class ProducerSerializationException : Exception
{
    /// <summary>
    /// Initializes instance of <see cref="ProducerSerializationException"/>
    /// </summary>
    public ProducerSerializationException()
    {
    }

    /// <summary>
    /// Initializes instance of <see cref="ProducerSerializationException"/>
    /// </summary>
    public ProducerSerializationException(string? message) : base(message)
    {
    }

    /// <summary>
    /// Initializes instance of <see cref="ProducerSerializationException"/>
    /// </summary>
    protected ProducerSerializationException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}
