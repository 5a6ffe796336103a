/*
 * Holds the optional identity fields of an AI Proxy usage record. All are nullable except
 * UserName, which starts as "unknown-user" and is the last fallback when AIProxyUsageRecord builds
 * its unique key.
 */
namespace BravaTia.BrokerClient.Models.AIProxy.Usage;

public class UserIdentityInfo
{
    public string? UserEmail { get; set; }
    public string? UserFullName { get; set; }
    public string? UserId { get; set; }
    public string? ApiKeyName { get; set; }
    public string? ApiKeyHint { get; set; }
    public string? ApiKeyCreatedBy { get; set; }
    public string? OrganizationName { get; set; }
    public string? OrganizationId { get; set; }
    public string? AuthType { get; set; }
    public string? AuthScheme { get; set; }
    public string UserName { get; set; } = "unknown-user";
}
