/*
 * Reads four known headers from a Kafka message and turns them into a BravaTiaMessageMetadata.
 * Tenant id, message type and action type are decoded as UTF-8 text, and the producer descriptor
 * is read as JSON. Each header is decoded in its own try block, so a header that fails is logged
 * through Serilog and left null while the others are still filled in. A header that is absent also
 * comes out as null.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using Confluent.Kafka;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;
using Serilog;

namespace BravaTia.Infrastructure.Messaging.Abstractions.Extensions;

/// <summary>
/// Extensions for <see cref="Headers"/> to map it to the BravaTia message header
/// </summary>
public static class KafkaHeaderExtensions
{
    /// <summary>
    /// Maps Kafka <see cref="Headers"/> to the <see cref="BravaTiaMessageMetadata"/>
    /// </summary>
    public static BravaTiaMessageMetadata ToMessageHeader(this Headers headers)
    {
        // FirstOrDefault takes the first header with a matching key, so a later duplicate key is
        // ignored, and a missing header gives null bytes instead of an exception.
        var tenantIdBytes = headers.FirstOrDefault(h => h.Key == KafkaHeaderConstants.TenantIdHeaderPropertyName)?.GetValueBytes();
        var producedByBytes = headers.FirstOrDefault(h => h.Key == KafkaHeaderConstants.ProducedByHeaderPropertyName)?.GetValueBytes();
        var typeOfMessageBytes = headers.FirstOrDefault(h => h.Key == KafkaHeaderConstants.TypeOfMessageHeaderPropertyName)?.GetValueBytes();
        var actionTypeBytes = headers.FirstOrDefault(h => h.Key == KafkaHeaderConstants.ActionTypeHeaderPropertyName)?.GetValueBytes();
        
        string? tenantId = null;
        ProducedByComponent? producedBy = null;
        string? typeOfMessage = null;
        string? actionType = null;
        
        try
        {
            tenantId = tenantIdBytes is null ? null : Encoding.UTF8.GetString(tenantIdBytes);
        }
        catch (Exception e)
        {
            Log.Error(e, "Exception occured trying to deserialize tenantId header");
        }
        
        try
        {
            // Malformed JSON throws here and is caught below, which leaves producedBy null.
            producedBy = producedByBytes is not null ? JsonSerializer.Deserialize<ProducedByComponent>(producedByBytes) : null;
        }
        catch (Exception e)
        {
            Log.Error(e, "Exception occured trying to deserialize producedBy header");
        }
        
        try
        {
            typeOfMessage = typeOfMessageBytes is null ? null : Encoding.UTF8.GetString(typeOfMessageBytes);
        }
        catch (Exception e)
        {
            Log.Error(e, "Exception occured trying to deserialize typeOfMessage header");
        }
        
        try
        {
            actionType = actionTypeBytes is null ? null : Encoding.UTF8.GetString(actionTypeBytes);
        }
        catch (Exception e)
        {
            Log.Error(e, "Exception occured trying to deserialize actionType header");
        }

        // SerializedTraceContext is not set here, so the result keeps its empty dictionary
        // default.
        return new BravaTiaMessageMetadata(tenantId, producedBy, typeOfMessage, actionType);
    }
}
