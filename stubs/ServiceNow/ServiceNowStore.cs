// Stand-in for a ServiceNow instance's data: its one account (Basic user and OAuth2 client, from
// configuration), the tokens it has issued, and every import row and transform it was sent.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace ServiceNowStandIn;

public class ServiceNowStore(IConfiguration configuration)
{
    public string User => configuration["User"] ?? "admin";
    public string Password => configuration["Password"] ?? "admin";
    public string ClientId => configuration["ClientId"] ?? "bravatia";
    public string ClientSecret => configuration["ClientSecret"] ?? "secret";
    public TimeSpan TokenLifetime => TimeSpan.FromSeconds(int.Parse(configuration["TokenLifetimeSec"] ?? "1800"));

    // access token -> expiry; refresh token -> user
    public ConcurrentDictionary<string, DateTime> AccessTokens { get; } = new();
    public ConcurrentDictionary<string, string> RefreshTokens { get; } = new();

    public ConcurrentQueue<(string Table, JsonNode Body)> Inserts { get; } = new();
    public ConcurrentQueue<DateTime> Transforms { get; } = new();

    public (string Access, string Refresh) IssueTokens()
    {
        var access = Guid.NewGuid().ToString("N");
        var refresh = Guid.NewGuid().ToString("N");
        AccessTokens[access] = DateTime.UtcNow.Add(TokenLifetime);
        RefreshTokens[refresh] = User;
        return (access, refresh);
    }

    public bool IsAuthorized(string header)
    {
        if (string.IsNullOrEmpty(header))
            return false;
        if (header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            return AccessTokens.TryGetValue(header[7..].Trim(), out var expiry) && expiry > DateTime.UtcNow;
        if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            return false;
        var pair = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(header[6..].Trim()));
        return pair == User + ":" + Password;
    }
}
