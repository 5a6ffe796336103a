using System;
using System.Runtime.Serialization;

namespace BravaTia.Infrastructure.Messaging.Abstractions.Models.Exceptions;

/// <summary>
/// Thrown if ProduceResult didn't succeed
/// </summary>
[Serializable]
public class ProducerResultException : Exception
{
    /// <summary>
    /// Initializes an instance of <see cref="ProducerResultException"/><br/>
    /// </summary>
    public ProducerResultException()
    {
    }

    /// <summary>
    /// Initializes an instance of <see cref="ProducerResultException"/><br/>
    /// </summary>
    /// <param name="text">Some internal error text</param>
    public ProducerResultException(string text) : base(text)
    {
    }

    /// <summary>
    /// Initializes an instance of <see cref="ProducerResultException"/>
    /// </summary>
    protected ProducerResultException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}
