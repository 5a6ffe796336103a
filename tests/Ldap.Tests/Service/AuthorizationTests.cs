using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Xunit;

namespace Ldap.Tests.Service;

[Collection(ServiceCollection.Name)]
public class AuthorizationTests(ServiceHost host)
{
    /// <summary>
    /// Life checks, the security properties (anonymous) and the DB jobs (open on premise) answer
    /// anyone; the LdapServiceAuthorization endpoints refuse a caller without a token.
    /// </summary>
    [Theory]
    [InlineData("api/check", HttpStatusCode.OK)]
    [InlineData("api/ping/_status", HttpStatusCode.OK)]
    [InlineData("api/system/config/security-properties", HttpStatusCode.OK)]
    [InlineData("api/system/db-names", HttpStatusCode.OK)]
    [InlineData("api/check/auth", HttpStatusCode.Unauthorized)]
    [InlineData("api/admin/agents", HttpStatusCode.Unauthorized)]
    [InlineData("api/agent/1/syncDef", HttpStatusCode.Unauthorized)]
    [InlineData("api/jalderen/entities", HttpStatusCode.Unauthorized)]
    public async Task WithoutToken(string path, HttpStatusCode expected) =>
        Assert.Equal(expected, (await host.Anonymous.GetAsync(path)).StatusCode);

    /// <summary>
    /// api/auth gives the agent user (plain password) and the UI user (encrypted password) a token
    /// that the insecure-mode Bearer scheme accepts; wrong credentials get none.
    /// </summary>
    [Theory]
    [InlineData("agent", "agent", HttpStatusCode.OK)]
    [InlineData("admin", "admin", HttpStatusCode.OK)]
    [InlineData("agent", "admin", HttpStatusCode.Unauthorized)]
    public async Task Token(string user, string password, HttpStatusCode check)
    {
        var answer = await host.Json(await host.Anonymous.PostAsJsonAsync("api/auth", new { UserName = user, Password = password }));
        var request = new HttpRequestMessage(HttpMethod.Get, "api/check/auth");
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", (string)answer["token"] ?? "none");
        Assert.Equal(check, (await host.Anonymous.SendAsync(request)).StatusCode);
    }
}
