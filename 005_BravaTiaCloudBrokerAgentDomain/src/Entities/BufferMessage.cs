/*
 * Queued outgoing payload kept in the local store for a receiver, holding JSON text or compressed
 * bytes, the target type name and the HTTP verb.
 */
using LiteDB;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BravaTia.CloudBrokerAgent.Domain.Entities;

public class BufferMessage : BaseEntityExt
{
    public const string CollectionName = "BufferMessages";
    public string? Message { get; set; }
    public required int ReceiverId { get; init; }
    public required string MessageTypeName { get; init; }
    public required HttpMethodType HttpMethodType { get; init; }

    public byte[]? CompressedData { get; set; }
    public bool IsCompressed { get; set; }

    [BsonIgnore]
    [JsonIgnore]
    public Type MessageType => Type.GetType(MessageTypeName);

    [BsonIgnore]
    [JsonIgnore]
    public long MessageSize => System.Text.Encoding.UTF8.GetByteCount(Message ?? string.Empty) / (1024 * 1024);

    /// <summary>
    /// Reads only the plain Message text, so a message with an empty Message yields default.
    /// </summary>
    public static T? GetBufferMessage<T>(BufferMessage bufferMessage)
    {
        var message = bufferMessage.Message;
        if (!string.IsNullOrEmpty(message))
        {
            return JsonSerializer.Deserialize<T>(message);
        }

        return default;
    }
}
