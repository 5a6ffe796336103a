using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace BravaTia.CloudBrokerAgent.Application.Common.Exceptions;

/// <summary>
/// The exception that is thrown when a requested entity is not found.
/// </summary>
[ExcludeFromCodeCoverage]
[Serializable]
public class NotFoundException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="NotFoundException"/> class.
    /// </summary>
    public NotFoundException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NotFoundException"/> class with a specified error message.
    /// </summary>
    /// <param name="message"> The error message. </param>
    public NotFoundException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NotFoundException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
    /// </summary>
    /// <param name="message"> The error message. </param>
    /// <param name="innerException"> The inner exception. </param>
    public NotFoundException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NotFoundException"/> class with the name and key of the entity that was not found.
    /// </summary>
    /// <param name="name"> The name of the entity that was not found. </param>
    /// <param name="key"> The key of the entity that was not found. </param>
    public NotFoundException(string name, object key)
        : base($"Entity \"{name}\" ({key}) was not found.")
    {
    }
    
    /// <summary>
    /// This serialization constructor is used when a serialized exception is rebuilt. Keep it
    /// together with Serializable so formatter round trips restore the message and inner exception.
    /// </summary>
    protected NotFoundException(SerializationInfo serializationInfo, StreamingContext streamingContext)
        : base(serializationInfo, streamingContext)
    {
    }
}
