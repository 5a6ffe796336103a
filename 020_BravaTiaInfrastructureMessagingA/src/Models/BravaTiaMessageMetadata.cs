using System.Collections.Generic;
using System.Text.Json;

namespace BravaTia.Infrastructure.Messaging.Abstractions.Models;

/// <summary>
/// Holder for message metadata (from headers)
/// </summary>
public class BravaTiaMessageMetadata
{
    /// <summary>
    /// Creates an instance of <see cref="BravaTiaMessageMetadata"/>
    /// </summary>
    /// <param name="tenantId">Id of the tenant</param>
    /// <param name="producedBy"><see cref="ProducedByComponent"/> </param>
    /// <param name="typeOfMessage">Message object type name</param>
    /// <param name="actionType">Name of the object-changed operation</param>
    public BravaTiaMessageMetadata(string? tenantId = null, ProducedByComponent? producedBy = null, string? typeOfMessage = null, string? actionType = null)
    {
        // Every value is optional; a missing header reaches the consumer as null here rather than
        // failing construction.
        TenantId = tenantId;
        ProducedBy = producedBy;
        TypeOfMessage = typeOfMessage;
        ActionType = actionType;
    }
    
    /// <summary>
    /// Tenant id
    /// </summary>
    public string? TenantId { get; }
    
    /// <summary>
    /// Producer component name
    /// </summary>
    public ProducedByComponent? ProducedBy { get; }
    
    /// <summary>
    /// Type of the message (typically a full type name of an event object)
    /// </summary>
    public string? TypeOfMessage { get; }

    /// <summary>
    /// Action type (e.g. method name)
    /// </summary>
    public string? ActionType { get;  }
    /// <summary>
    /// Serialized trace context
    /// </summary>
    public string JsonSerializedTraceContext => JsonSerializer.Serialize(SerializedTraceContext);
    /// <summary>
    /// Serialized trace context
    /// </summary>
    public Dictionary<string, string?> SerializedTraceContext { get; set; } = new();
}
