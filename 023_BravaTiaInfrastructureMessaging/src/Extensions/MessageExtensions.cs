/*
 * Adds a standard header set to an outgoing message: tenant id, producing component, message type,
 * an optional action type, and any custom headers appended last.
 */
using Confluent.Kafka;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;
using System.Text.Json;

namespace BravaTia.Infrastructure.Messaging.Extensions
{
    public static class MessageExtensions
    {
        internal static void AddJalderenMetadata<TKey, TValue>(this Message<TKey, TValue> message, string typeOfMessage, string? actionType, string tenantId,
            IList<Header>? customHeaders = null)
        {
            // Creates the header collection when the message has none. Headers.Add appends rather
            // than replaces, so existing entries with the same keys remain.
            message.Headers ??= [];
            
            if(tenantId != null) message.Headers.Add("tenant-id", System.Text.Encoding.UTF8.GetBytes(tenantId));
            // produced-by is JSON-encoded, while the other built-in headers are raw UTF-8 text.
            if(Context.ThisComponent != null) message.Headers.Add("produced-by", JsonSerializer.SerializeToUtf8Bytes(Context.ThisComponent));
            message.Headers.Add("type-of-message", System.Text.Encoding.UTF8.GetBytes(typeOfMessage));
            if(!string.IsNullOrEmpty(actionType)) message.Headers.Add("action-type", System.Text.Encoding.UTF8.GetBytes(actionType));
            if (customHeaders is not null && customHeaders.Any())
            {
                foreach (var customHeader in customHeaders)
                {
                    message.Headers.Add(customHeader);
                }
            }
        }
    }
}
