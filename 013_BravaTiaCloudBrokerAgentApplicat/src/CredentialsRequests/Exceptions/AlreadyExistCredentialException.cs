/*
 * Exception with a fixed message for a service whose credentials already exist. The protected
 * constructor rebuilds it from serialization data, as the Serializable attribute expects.
 */
using System;
using System.Runtime.Serialization;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Exceptions;

[Serializable]
public class AlreadyExistCredentialException : Exception
{
    private const string Message = "Service with the same credentials already exists.";

    public AlreadyExistCredentialException()
        : base(Message)
    {
    }

    protected AlreadyExistCredentialException(SerializationInfo serializationInfo, StreamingContext streamingContext)
        : base(serializationInfo, streamingContext)
    {
    }
}
