/*
 * Serializable exception with four constructors: no arguments, a message, a message plus inner
 * exception, and the protected one that rebuilds an instance from serialized data.
 */
using System.Runtime.Serialization;

namespace BravaTia.CloudBrokerAgent.Helpers.Exceptions;

[Serializable]
public class ProtectedDataSupportedException : Exception
{
    public ProtectedDataSupportedException()
    {
    }

    public ProtectedDataSupportedException(string message)
        : base(message)
    {
    }


    public ProtectedDataSupportedException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected ProtectedDataSupportedException(SerializationInfo serializationInfo,
        StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}
