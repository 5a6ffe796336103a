using Confluent.Kafka;

namespace BravaTia.Infrastructure.Messaging.Abstractions.Models;

/// <summary>
/// Holder for Kafka config additional settings
/// </summary>
public class KafkaAdditionalSettings
{
    /// <summary>
    /// Security protocol used to communicate with brokers.
    /// </summary>
    public SecurityProtocol? SecurityProtocol { get; set; }

    /// <summary>
    /// Supported authentication protocols used to communicate with brokers.
    /// </summary>
    public SaslMechanism? SaslMechanism { get; set; }

    /// <summary>
    /// SASL username for use with the PLAIN and SASL-SCRAM-.. mechanisms
    /// </summary>
    public string? SaslUsername { get; set; }

    /// <summary>
    /// SASL password for use with the PLAIN and SASL-SCRAM-.. mechanism <br/>
    /// Do not use - Library logs password using Serilog<br/>
    /// Read more here: <see href="https://github.com/confluentinc/confluent-kafka-dotnet/issues/2226"/>
    /// </summary>
    public string? SaslPassword { get; set; }

    /// <summary>
    /// Endpoint identification algorithm to validate broker hostname using broker certificate. <br/>
    /// https - Server (broker) hostname verification as specified in RFC2818. <br/> none - No endpoint verification.
    /// </summary>
    public SslEndpointIdentificationAlgorithm SslEndpointIdentificationAlgorithm { get; set; } = SslEndpointIdentificationAlgorithm.Https;

    /// <summary>
    /// The default session timeout. 
    /// If you use high heartbeatIntervalMs and low sessionTimeoutMs, most likely, the broker will not receive heartbeat and consider a consumer dead
    /// </summary>
    public int? ConsumerSessionTimeoutMs { get; set; }
}
