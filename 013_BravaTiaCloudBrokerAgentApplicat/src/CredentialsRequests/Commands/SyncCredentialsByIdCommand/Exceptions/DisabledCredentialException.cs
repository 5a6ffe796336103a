/*
 * Exception raised when an operation targets a credential that is not enabled. Both constructors
 * put the id into a single message template, formatted with the current culture.
 */
using System.Globalization;
using System.Runtime.Serialization;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.SyncCredentialsByIdCommand.Exceptions;

[Serializable, ExcludeFromCodeCoverage]
public class DisabledCredentialException : Exception
{
    private const string Message = "Credential '{0}' is disabled for synchronization. Please enable it before.";

    public DisabledCredentialException(string credentialId)
        : base(string.Format(CultureInfo.CurrentCulture, Message, credentialId))
    {
    }

    public DisabledCredentialException(int credentialId)
        : base(string.Format(CultureInfo.CurrentCulture, Message, credentialId))
    {
    }

    /// <summary>
    /// Serialization constructor, used when the exception is rebuilt from serialized data.
    /// </summary>
    protected DisabledCredentialException(SerializationInfo serializationInfo, StreamingContext streamingContext)
        : base(serializationInfo, streamingContext)
    {
    }
}
