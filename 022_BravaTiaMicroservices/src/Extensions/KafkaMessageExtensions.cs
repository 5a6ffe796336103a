/*
 * Adds the producer identity (the entry assembly's name and version as JSON), tenant id, message
 * type and an optional action type as UTF-8 headers on an outgoing Kafka message, creating the
 * header collection if it is absent.
 */
using System.Reflection;
using System.Text;
using System.Text.Json;
using Confluent.Kafka;
using BravaTia.Infrastructure.Messaging.Abstractions.RequestEnums;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;

namespace BravaTia.Microservices.Extensions
{
    internal static class KafkaMessageExtensions
    {
        internal static void AddHeaders<TKey, TValue>(this Message<TKey, TValue> message, string tenantId,
            string typeOfMessage, string? actionType)
        {
            if (message.Headers == null)
            {
                message.Headers = new Headers();
            }
            message.Headers.Add(MessageHeaders.Producer, JsonSerializer.SerializeToUtf8Bytes(
                Assembly.GetEntryAssembly().CreateProducedByComponent()));

            message.Headers.Add(MessageHeaders.TenantId, Encoding.UTF8.GetBytes(tenantId));

            message.Headers.Add(MessageHeaders.MessageType, Encoding.UTF8.GetBytes(typeOfMessage));

            // The action header is left out when actionType is null or empty, so consumers only
            // see it when it is set.
            if (!string.IsNullOrEmpty(actionType))
                message.Headers.Add(MessageHeaders.ActionType, Encoding.UTF8.GetBytes(actionType));
        }
    }
}
