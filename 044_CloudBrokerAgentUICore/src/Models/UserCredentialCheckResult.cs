namespace CloudBrokerAgentUI.Core.Models;

/// <summary>
/// Represents a result of credential checking for PSCredential that are provided by user
/// </summary>
public record UserCredentialCheckResult(bool IsValid, string? WarningMessage = null);
