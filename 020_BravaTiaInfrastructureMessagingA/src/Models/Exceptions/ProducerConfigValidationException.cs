using System;
using System.Runtime.Serialization;

namespace BravaTia.Infrastructure.Messaging.Abstractions.Models.Exceptions;

/// <summary>
/// Thrown if some of the producer config returns a failed validation
/// </summary>
[Serializable]
public class ProducerConfigValidationException : Exception
{
    /// <summary>
    /// Initializes an instance of <see cref="ProducerConfigValidationException"/>
    /// </summary>
    public ProducerConfigValidationException()
    {
    }

    /// <summary>
    /// Initializes an instance of <see cref="ProducerConfigValidationException"/>
    /// </summary>
    public ProducerConfigValidationException(string? configSectionPath, string? message) : base($"Producer config (configPath: '{configSectionPath}') validation error: {message}")
    {
    }

    /// <summary>
    /// Initializes an instance of <see cref="ProducerConfigValidationException"/>
    /// </summary>
    protected ProducerConfigValidationException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}
