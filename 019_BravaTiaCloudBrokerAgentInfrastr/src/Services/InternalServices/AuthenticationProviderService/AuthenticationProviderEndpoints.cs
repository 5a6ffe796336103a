namespace BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices.AuthenticationProviderService;

/// <summary>
/// Provides endpoint URL constants for authentication provider interactions.
/// </summary>
/// <remarks>This class contains static fields that define URLs used to access security settings provided by the
/// authentication provider service. It is typically used internally by authentication components to ensure consistent
/// endpoint references across the application.</remarks>
internal static class AuthenticationProviderEndpoints
{
    /// <summary>
    /// Relative path, resolved against the base address of whichever HTTP client sends the request.
    /// </summary>
    internal const string SecuritySettingsUrl = "api/v1/config/security-url";
}
