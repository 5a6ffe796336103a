/*
 * Contract for sending audit events: callers pass either the separate fields or a ready
 * AuditEvent, and await the returned task.
 */
using AuditService.Client;

namespace AuditService.Client;

public interface IAuditClient
{
    Task LogAuditEvent(string systemComponent,
        AuditEventType eventType,
        string eventName,
        string eventDescription,
        string eventUser, 
        string eventUserAccountId,
        string eventUserEmail);

    Task LogAuditEvent(AuditEvent auditEvent);
}
