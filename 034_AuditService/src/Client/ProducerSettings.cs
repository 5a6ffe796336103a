/*
 * Topic name and Confluent producer config; ProducerConfig starts non-null by default.
 */
using Confluent.Kafka;

namespace AuditService.Client;

public class ProducerSettings
{
    public string Id { get; set; }
    public string TopicName { get; set; }
    public ProducerConfig ProducerConfig { get; set; } = new();
    
}
