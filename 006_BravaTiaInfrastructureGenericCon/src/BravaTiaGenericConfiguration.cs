/*
 * Holds infrastructure settings bound once from configuration at construction and builds
 * per-customer server connection strings from a template and database prefix.
 */
using Microsoft.Extensions.Configuration;
using BravaTia.Infrastructure.GenericConfiguration.Abstractions;
using BravaTia.Infrastructure.GenericConfiguration.Abstractions.Models;

namespace BravaTia.Infrastructure.GenericConfiguration;

public class BravaTiaGenericConfiguration : IBravaTiaGenericConfiguration
{
	public CloudConfiguration Cloud { get; set; } = new CloudConfiguration();

	public string KafkaBootstrapServers { get; set; } = string.Empty;

	public string LbFqdn { get; set; } = string.Empty;

	public string AuthorityUrl { get; set; } = string.Empty;

	public string Locale { get; set; } = "en";

	public string ServerConnectionStringTemplate { get; set; } = string.Empty;

	public string ServerDbPrefix { get; set; } = string.Empty;

	public BravaTiaGenericConfiguration(IConfiguration configuration)
	{
		// Binds Cloud from Infrastructure:Cloud; the next line also binds keys lying directly
		// under Infrastructure into Cloud, overriding matches.
		configuration.GetSection("Infrastructure").Bind(this);
		configuration.GetSection("Infrastructure").Bind(Cloud);

		// Runs after binding, so it replaces any bound RedisConnection; a missing key gives an
		// empty string.
		RedisConnection = configuration.GetValue<string>("Redis:ConnectionString") ?? string.Empty;
	}

	public string RedisConnection { get; set; }

	public bool CloudMode { get; set; }

	public bool UseSecurity { get; set; }

	/// <summary>
	/// Fills {0} with prefix_customer, e.g. srv and acme give srv_acme.
	/// </summary>
	public string GetServerConnectionString(string customerName)
	{
		return string.Format(ServerConnectionStringTemplate, ServerDbPrefix + "_" + customerName);
	}
}
