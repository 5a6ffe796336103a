/*
 * Exception whose message names the member that threw it. CallerMemberName fills methodName at the
 * call site, so throwing new NotMethodSupportedException() inside Foo reports Foo.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace BravaTia.CloudBrokerAgent.Helpers.Exceptions;

[Serializable]
public class NotMethodSupportedException : Exception
{
    public NotMethodSupportedException([CallerMemberName] string methodName = null)
        : base($"BravaTia SaaS Agent is not supporting the actual method {methodName}.")
    {
    }

    protected NotMethodSupportedException(SerializationInfo serializationInfo,
        StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
}
