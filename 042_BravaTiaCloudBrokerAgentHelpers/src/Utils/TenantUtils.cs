using Microsoft.Extensions.Logging;

namespace BravaTia.CloudBrokerAgent.Helpers.Utils;

public static class TenantUtils
{
    /// <summary>
    /// Opens a logging scope that tags every entry with the customer (tenant) name.
    /// </summary>
    public static IDisposable LogTenant(ILogger logger, string customerName)
        => logger.BeginScope(new Dictionary<string, object> { ["Tenant"] = customerName });
}
