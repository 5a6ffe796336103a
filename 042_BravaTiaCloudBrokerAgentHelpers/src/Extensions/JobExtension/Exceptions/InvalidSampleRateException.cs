/*
 * Exception carrying a cron expression whose sample rate is invalid, with the message formatted in
 * the current culture.
 */
using System.Globalization;
using System.Runtime.Serialization;

namespace BravaTia.CloudBrokerAgent.Helpers.Extensions.JobExtension.Exceptions;

[Serializable]
public class InvalidSampleRateException : Exception
{
    private const string ErrorMessage = "Invalid sample rate specified in the cron expression: '{0}'.";

    public InvalidSampleRateException(string cronExpression)
        : base(string.Format(CultureInfo.CurrentCulture, ErrorMessage, cronExpression)) { }

    /// <summary>
    /// Deserialization constructor that restores the state stored by the base Exception.
    /// </summary>
    protected InvalidSampleRateException(SerializationInfo serializationInfo, StreamingContext streamingContext) 
        : base(serializationInfo, streamingContext) { }
}
