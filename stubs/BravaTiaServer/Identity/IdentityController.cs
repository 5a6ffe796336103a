// Stand-in for the identity server's token, discovery and key endpoints (OAuth2 client credentials and
// password grants). Any client is accepted; the requested scopes become the token's audiences.
using System.Security.Claims;
using Microsoft.AspNetCore.Mvc;

namespace BravaTiaServer.Identity;

[ApiController]
public class IdentityController(TokenIssuer issuer) : ControllerBase
{
    private string Issuer => $"{Request.Scheme}://{Request.Host}";

    [HttpGet(".well-known/openid-configuration")]
    public IActionResult Discovery() => Ok(new Dictionary<string, object>
    {
        ["issuer"] = Issuer,
        ["jwks_uri"] = Issuer + "/.well-known/openid-configuration/jwks",
        ["token_endpoint"] = Issuer + "/connect/token",
        ["grant_types_supported"] = new[] { "client_credentials", "password", "refresh_token" },
        ["id_token_signing_alg_values_supported"] = new[] { "RS256" }
    });

    [HttpGet(".well-known/openid-configuration/jwks")]
    public IActionResult Jwks() => Ok(new { keys = new[] { issuer.PublicJwk } });

    /// <summary>
    /// grant_type is never read, so any grant, or none, gets a token. Under OAuth 2.0 the token
    /// endpoint answers unsupported_grant_type for a grant it does not support.
    /// </summary>
    [HttpPost("connect/token")]
    public IActionResult Token([FromForm] IFormCollection form)
    {
        var clientId = form["client_id"].FirstOrDefault() ?? BasicClientId();
        if (string.IsNullOrEmpty(clientId))
            return BadRequest(new { error = "invalid_client" });
        var scopes = (form["scope"].FirstOrDefault() ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var claims = new List<Claim> { new("client_id", clientId), new("sub", form["username"].FirstOrDefault() ?? clientId) };
        claims.AddRange(scopes.Select(s => new Claim("scope", s)));
        var customer = form["client_customer_name"].FirstOrDefault() ?? form["customer"].FirstOrDefault() ?? "default-customer";
        if (!string.IsNullOrEmpty(customer))
            claims.Add(new Claim("client_customer_name", customer));
        var lifetime = TimeSpan.FromHours(1);
        return Ok(new
        {
            access_token = issuer.Issue(Issuer, scopes, claims, lifetime),
            token_type = "Bearer",
            expires_in = (int)lifetime.TotalSeconds,
            scope = string.Join(' ', scopes)
        });
    }

    private string BasicClientId()
    {
        var header = Request.Headers.Authorization.FirstOrDefault();
        if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            return null;
        var pair = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(header[6..]));
        return pair.Split(':')[0];
    }
}
