/*
 * Declares the read-only settings contract that consumers depend on, covering messaging, cache,
 * cloud, security, locale and per-customer server database settings.
 */
using BravaTia.Infrastructure.GenericConfiguration.Abstractions.Models;

namespace BravaTia.Infrastructure.GenericConfiguration.Abstractions;

public interface IBravaTiaGenericConfiguration
{
    string KafkaBootstrapServers { get; }
    string RedisConnection { get; }
    bool CloudMode { get; }
    CloudConfiguration Cloud { get; }
    bool UseSecurity { get; }
    string LbFqdn { get; }
    string AuthorityUrl { get; }
    string Locale { get; }
    string ServerConnectionStringTemplate { get; }
    string ServerDbPrefix { get; }
    /// <summary>
    /// Returns the server connection string for the given customer name; the implementation decides
    /// how it is built.
    /// </summary>
    string GetServerConnectionString(string customerName);
}
