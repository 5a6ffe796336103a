/*
 * Holds configuration section names as compile-time constants, so code that reads settings shares
 * one spelling of each section key.
 */
namespace BravaTia.Infrastructure.GenericConfiguration.Abstractions;

public static class GenericConfigConstants
{
    public const string GenericConfigurationSectionName = "Infrastructure";
    public const string MongoDbConfigurationSectionName = "MongoDB";
    public const string AuthIntegrationSectionName = "AuthIntegration";
    public const string UgsIntegrationSectionName = "UGSIntegration";
    public const string AuditIntegrationSectionName = "Audit";
    public const string NotificationServiceIntegrationSectionName = "NotificationServiceIntegration";
    public const string ProductServiceIntegrationSectionName = "ProductServiceIntegration";
    public const string RedisConfigurationSectionName = "Redis";
    /// <summary>
    /// The Redis section name is joined to ConnectionString with a colon, giving
    /// "Redis:ConnectionString"; renaming the Redis section changes this key too.
    /// </summary>
    public const string RedisConnectionStringConfigName = $"{RedisConfigurationSectionName}:ConnectionString";
}
