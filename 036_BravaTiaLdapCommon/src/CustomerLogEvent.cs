/*
 * Builds structured log state: a message plus name/value pairs, added through WithProperty and
 * exposed as a read-only list that a logging provider can enumerate. Formatter renders that state
 * as its message text, and the Log extension passes both to ILogger.Log with an empty EventId.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

namespace BravaTia.Ldap.Common
{
    /// <summary>
    /// Log state that carries named properties (such as customerName) beside its message, so the
    /// logging provider can record them.
    /// </summary>
    public class CustomerLogEvent : IReadOnlyList<KeyValuePair<string, object>>
    {
        /// <summary>
        /// Pairs keep their insertion order and duplicate names are not merged: adding customerName
        /// twice yields two entries.
        /// </summary>
        private readonly List<KeyValuePair<string, object>> _properties = new();

        public CustomerLogEvent(string message, Exception exception = null)
        {
            Message = message;
            Exception = exception;
        }

        public string Message { get; }

        public Exception Exception { get; }

        public static Func<CustomerLogEvent, Exception, string> Formatter { get; } = (logEvent, _) => logEvent.Message;

        /// <summary>
        /// Adds to this instance and returns it, so calls chain, as in new
        /// CustomerLogEvent(msg).WithProperty("customerName", name).
        /// </summary>
        public CustomerLogEvent WithProperty(string name, object value)
        {
            _properties.Add(new KeyValuePair<string, object>(name, value));
            return this;
        }

        public int Count => _properties.Count;

        public KeyValuePair<string, object> this[int index] => _properties[index];

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _properties.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => Message;
    }

    public static class CustomerLogEventExtensions
    {
        /// <summary>Logs the event without an event id.</summary>
        public static void Log(this Microsoft.Extensions.Logging.ILogger logger, LogLevel logLevel, CustomerLogEvent logEvent,
            Exception exception, Func<CustomerLogEvent, Exception, string> formatter)
        {
            // The event's own Exception property is not passed on; only the exception argument
            // reaches the logger.
            logger.Log(logLevel, default(EventId), logEvent, exception, formatter);
        }
    }
}
