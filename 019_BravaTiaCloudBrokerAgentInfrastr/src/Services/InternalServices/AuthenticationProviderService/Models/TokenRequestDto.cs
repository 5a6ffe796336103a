/*
 * Input for a token request: client credentials, scope and base URL, with the secret decrypted
 * before use.
 */
namespace BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices.AuthenticationProviderService.Models;

public record TokenRequestDto(string ClientId, string ClientSecret, string Scope, string URL, int RequestTimeoutSeconds)
{
}
