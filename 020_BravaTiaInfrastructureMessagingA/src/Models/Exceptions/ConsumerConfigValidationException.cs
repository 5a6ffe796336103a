using System;
using System.Runtime.Serialization;

namespace BravaTia.Infrastructure.Messaging.Abstractions.Models.Exceptions;

/// <summary>
/// Thrown if some of the consumer config returns a failed validation
/// </summary>
[Serializable]
public class ConsumerConfigValidationException : Exception
{
    /// <summary>
    /// Initializes an instance of <see cref="ConsumerConfigValidationException"/>
    /// </summary>
    public ConsumerConfigValidationException()
    {
    }

    /// <summary>
    /// Initializes an instance of <see cref="ConsumerConfigValidationException"/>
    /// </summary>
    public ConsumerConfigValidationException(string message) : base(message)
    {
    }

    /// <summary>
    /// Initializes an instance of <see cref="ConsumerConfigValidationException"/>
    /// </summary>
    protected ConsumerConfigValidationException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}
