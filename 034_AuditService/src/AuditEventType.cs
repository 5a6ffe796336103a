namespace AuditService;

/// <summary>
/// Severity of an audit event; serialized as 0, 1, 2 or 3 in the published JSON.
/// </summary>
public enum AuditEventType
{
    Information,
    Warning,
    Error,
    Configuration
}
