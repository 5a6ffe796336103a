/*
 * Exception whose message names the credential id whose update failed. The protected constructor
 * rebuilds it from serialized data.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;

namespace BravaTia.CloudBrokerAgent.Application.Common.Exceptions;

/// <summary>
///  Represents the exception that is thrown when an update operation fails.
/// </summary>
[ExcludeFromCodeCoverage]
[Serializable]
public class UpdateFailedException : Exception
{
    /// <summary>
    /// For example, credentialId "42" gives "The update operation failed for credential id '42'.",
    /// formatted with the current culture.
    /// </summary>
    public UpdateFailedException(string credentialId) : base(
        string.Format(CultureInfo.CurrentCulture, ExceptionMessage, credentialId))
    {
    }

    protected UpdateFailedException(SerializationInfo serializationInfo, StreamingContext streamingContext)
        : base(serializationInfo, streamingContext)
    {
    }

    private const string ExceptionMessage = "The update operation failed for credential id '{0}'.";
}
