/*
 * Carries the fields of one audit event for KafkaAuditClient to publish; ToString renders it with
 * Newtonsoft.Json, not the serializer used for publishing.
 */
namespace AuditService.Client;

public class AuditEvent
{
    public string systemComponent { get; set; }
    public AuditEventType eventType { get; set; }
    public string eventName { get; set; }
    public string eventDescription { get; set; }
    public string eventUser { get; set; } 
    public string eventUserAccountId { get; set; } 
    public string eventUserEmail { get; set; }

    public override string ToString()
    {
        return Newtonsoft.Json.JsonConvert.SerializeObject(this);
    }
    
}
