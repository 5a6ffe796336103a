/*
 * Exception raised when a sync is requested too soon after the previous one, with a fixed message.
 */
using System.Runtime.Serialization;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.SyncCredentialsByIdCommand.Exceptions;

[Serializable, ExcludeFromCodeCoverage]
public class SynchronizationTimeException : Exception
{
    private const string Message = "The synchronization occurred less than a minute ago. Please wait for a moment.";

    public SynchronizationTimeException()
        : base(Message)
    {
    }

    /// <summary>
    /// Serialization constructor, used when the exception is rebuilt from serialized data.
    /// </summary>
    protected SynchronizationTimeException(SerializationInfo serializationInfo, StreamingContext streamingContext)
        : base(serializationInfo, streamingContext)
    {
    }
}
