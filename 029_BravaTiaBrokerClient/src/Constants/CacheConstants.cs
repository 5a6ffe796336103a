/*
 * Builds per-tenant cache keys; KeyPattern ends in '*' to match every message type for an id.
 */
namespace BravaTia.BrokerClient.Constants;
internal static class CacheConstants
{
    public static string BrokerCommandCacheKey(string tenantId, string id, string typeOfMessage) => $"bc_cr_key:{tenantId}:{id}:{typeOfMessage}";
    public static string KeyPattern(string tenantId, string id) => $"bc_cr_key:{tenantId}:{id}*";
}
