// Stand-in for the BravaTia server's data behind the External Platform Service's XML API: the API
// user, the sessions it has opened, the database details it hands out for a ServiceNow sync, and
// every message it was sent (by type, with its CDATA content).
using System.Collections.Concurrent;

namespace BravaTiaServer.ExtPlatform;

public class ExtPlatformStore(IConfiguration configuration)
{
    public string ApiUser => configuration["ExtPlatform:User"] ?? "extplatform";
    public string ApiPassword => configuration["ExtPlatform:Password"] ?? "extplatform";

    // What GetServiceNowIntegrationDetails answers: the database the ETL reads.
    public Dictionary<string, string> IntegrationDetails { get; } = new()
    {
        ["DB_TYPE"] = configuration["ExtPlatform:DbType"] ?? "MariaDB",
        ["HOST"] = configuration["ExtPlatform:DbHost"] ?? "127.0.0.1",
        ["PORT"] = configuration["ExtPlatform:DbPort"] ?? "3306",
        ["DB_NAME"] = configuration["ExtPlatform:DbName"] ?? "bravatia",
        ["USER"] = configuration["ExtPlatform:DbUser"] ?? "bravatia",
        ["PWD"] = configuration["ExtPlatform:DbPassword"] ?? "bravatia",
        ["INTEGRATED_SECURITY"] = "false",
        ["CUSTOMER_NAME"] = ""
    };

    private int _syncId;
    public int NextSyncId() => Interlocked.Increment(ref _syncId);

    public ConcurrentDictionary<string, DateTime> Sessions { get; } = new();
    // Bearer: whether the message came with an access token (the service's Auth:EnableSecurity).
    public ConcurrentQueue<(string Type, string Content, bool Bearer)> Messages { get; } = new();
}
