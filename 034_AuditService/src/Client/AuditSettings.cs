/*
 * Settings bound from the "Audit" configuration section; Kafka holds the topic and bootstrap
 * servers that each publish reads.
 */
using System.Text.Json;
using Confluent.Kafka;

namespace AuditService.Client;

public class AuditSettings
{
    public const string SectionName = "Audit";
    public const string KafkaProducerIdInSettings = "audit-producer";

    public ProducerSettings Kafka { get; set; }

    public override string ToString() => JsonSerializer.Serialize(this);
}
