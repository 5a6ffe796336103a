/*
 * Carries a security-service access token with its expiry, type and scope, plus a server URL and
 * security flag.
 */
namespace BravaTia.EUS.Services;

public class SecurityServiceToken
{
    public string AccessToken { get; set; } = null!;
    public int ExpiresIn { get; set; }
    public string TokenType { get; set; } = null!;
    public string Scope { get; set; } = null!;

    public string BravatiaServerUrl { get; set; } = null!;

    public bool UseSecurity { get; set; }
}
