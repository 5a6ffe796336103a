/*
 * Publishes audit events to Kafka. The field-wise overload packs its arguments into an AuditEvent
 * and hands it to the object overload. That overload serializes the event with System.Text.Json
 * and sends it as an unkeyed message to the configured topic. A new producer is built and disposed
 * for each event, so no producer is shared between calls.
 */
using System.Text.Json;
using Confluent.Kafka;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace AuditService.Client;

public class KafkaAuditClient : IAuditClient
{
    private readonly AuditSettings _auditSettings;
    private readonly ILogger _logger;
    
    public KafkaAuditClient(IOptions<AuditSettings> auditSettings, ILogger<KafkaAuditClient> logger)
    {
        _auditSettings = auditSettings.Value;
        _logger = logger;
        _logger.LogDebug($"KafkaAuditClient created. Settings: {auditSettings}");
    }


    public async Task LogAuditEvent(string systemComponent, AuditEventType eventType, string eventName, string eventDescription, string eventUser,
        string eventUserAccountId, string eventUserEmail)
    {
        var eventAudit = new AuditEvent
        {
            systemComponent = systemComponent,
            eventType = eventType,
            eventName = eventName,
            eventDescription = eventDescription,
            eventUser = eventUser,
            eventUserAccountId = eventUserAccountId,
            eventUserEmail = eventUserEmail
        };
        await LogAuditEvent(eventAudit);
    }

    public async Task LogAuditEvent(AuditEvent auditEvent)
    {
        // Failures are logged and swallowed, so the returned task completes normally and callers
        // never see the exception; a missing Kafka section ends here through a null reference.
        try
        {
            var topicName = _auditSettings.Kafka.TopicName;
            var kafkaBootstrapServers = _auditSettings.Kafka.ProducerConfig.BootstrapServers;

            _logger.LogDebug("Log Audit event for System Component: " + auditEvent.systemComponent);

            // Only BootstrapServers is copied from the configured ProducerConfig; its other
            // settings are not passed to this producer.
            var conf = new ProducerConfig { BootstrapServers = kafkaBootstrapServers };

            var strAuditEvent = JsonSerializer.Serialize(auditEvent);

            using (var producer =
                   new ProducerBuilder<Null, string>(conf).Build())
            {
                await producer.ProduceAsync(topicName,
                    new Message<Null, string>
                    {
                        Value = strAuditEvent
                    });
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "LogAuditEvent error. System Component: " + auditEvent.systemComponent);
        }
    }
}
