/*
 * Token result cached and returned by AuthenticationProviderService, carrying the token with its
 * lifetime and the security and cloud flags.
 */
namespace BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices.AuthenticationProviderService.Models;

public class SecurityServiceToken
{
    public string? AccessToken { get; set; }

    /// <summary>
    /// Lifetime in seconds, from the token response or the 600-second default.
    /// </summary>
    public int ExpiresIn { get; set; }

    public string? TokenType { get; set; }

    public string? Scope { get; set; }

    public bool UseSecurity { get; set; }

    public bool IsCloudMode { get; set; }
}
