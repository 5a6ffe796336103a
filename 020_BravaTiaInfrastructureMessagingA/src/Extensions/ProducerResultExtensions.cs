using System.Text.Json;
using BravaTia.Infrastructure.Messaging.Abstractions.Enums;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;
using BravaTia.Infrastructure.Messaging.Abstractions.Models.Exceptions;
// ReSharper disable MemberCanBePrivate.Global

namespace BravaTia.Infrastructure.Messaging.Abstractions.Extensions;

/// <summary>
/// Extensions for <see cref="ProduceResult"/> manipulation
/// </summary>
public static class ProducerResultExtensions
{
    /// <summary>
    /// Throws if produce result is not returning success
    /// </summary>
    public static void ThrowIfFailed(this ProduceResult produceResult)
    {
        // A null result is treated as success and passes silently; only a non-success result
        // throws.
        if (produceResult is null || produceResult.Result == Result.Success)
            return;

        // The raw result is JSON-serialized into the message, so an exception or delivery result
        // appears in the text.
        throw new ProducerResultException($"Failed to deliver message. Result: {produceResult.Result} | RawResult: {JsonSerializer.Serialize(produceResult.RawResult)}");
    }
}
