/*
 * Serializable exception carrying only a message; its protected constructor rebuilds an instance
 * from serialized data.
 */
using System.Runtime.Serialization;

namespace BravaTia.CloudBrokerAgent.Helpers.Exceptions;

[Serializable]
public class BaseException : Exception
{
    public BaseException(string message) : base(message)
    {
    }

    protected BaseException(SerializationInfo serializationInfo,
        StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}
