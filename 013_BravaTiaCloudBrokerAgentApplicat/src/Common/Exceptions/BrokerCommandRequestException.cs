using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace BravaTia.CloudBrokerAgent.Application.Common.Exceptions;

/// <summary>
/// The exception that is thrown when a command is not found in the broker.
/// </summary>
[ExcludeFromCodeCoverage]
[Serializable]
public class BrokerCommandRequestException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="BrokerCommandRequestException"/> class with a specified error message.
    /// </summary>
    /// <param name="exceptionMessage"> The error message. </param>
    public BrokerCommandRequestException(string exceptionMessage) : base(exceptionMessage)
    {
    }

    /// <summary>
    /// This serialization constructor lets the exception be rebuilt by formatter-based
    /// serialization under the Serializable pattern.
    /// </summary>
    protected BrokerCommandRequestException(SerializationInfo serializationInfo, StreamingContext streamingContext)
        : base(serializationInfo, streamingContext)
    {
    }
}
