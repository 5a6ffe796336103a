/*
 * Turns a consumed message's headers into BravaTiaMessageMetadata. Any exception, for example from
 * a result with no message, yields metadata with all four fields null, so callers never see a
 * throw from here.
 */
using Confluent.Kafka;
using BravaTia.Infrastructure.Messaging.Abstractions.Extensions;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;
using Serilog;

namespace BravaTia.Infrastructure.Messaging.Extensions;

internal static class ConsumeResultExtensions
{
    internal static BravaTiaMessageMetadata GetBravaTiaMetadata<TKey, TValue>(this ConsumeResult<TKey, TValue> consumeResult)
    {
        try
        {
            return consumeResult.Message.Headers.ToMessageHeader();
        }
        catch (Exception)
        {
            return new BravaTiaMessageMetadata(null, null, null, null);
        }
    }
}
