using BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices.AuthenticationProviderService.Models;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices.AuthenticationProviderService;

/// <summary>
/// Defines the contract for authentication provider operations used within the CloudBroker agent infrastructure.
/// </summary>
/// <remarks>Implementations of this interface are responsible for acquiring and managing security tokens required
/// for authenticating requests to secure services. This interface is typically used to abstract the details of
/// different authentication providers and to support testability and dependency injection scenarios.</remarks>
public interface IAuthenticationProviderService
{
    /// <summary>
    /// Returns a token for the given request; cancellation defaults to none, so callers that need a
    /// timeout must pass their own token.
    /// </summary>
    Task<SecurityServiceToken> GetAccessTokenAsync(TokenRequestDto request, CancellationToken cancellationToken = default);
}
