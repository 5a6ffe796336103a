using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models.OdsEvents;

/// <summary>
/// Saas scanner response.
/// </summary>
public record OdsPluginScannerResponse : BaseBrokerResponse
{
    /// <summary>
    /// Credential id.
    /// </summary>
    public string? CredentialId { get; set; } = null;
    /// <summary>
    /// Plugin name.
    /// </summary>
    public string? PluginName { get; set; } = null;
    // Customer's name
    public string? CustomerName {get;set;} = string.Empty;
    // ODS system action
    public BrokerActionOption Action {get;set;} = BrokerActionOption.Delete;
    /// <summary>
    /// Users information
    /// </summary>
    public UsersResponse? UsersResponse { get; set; } = null;
}
