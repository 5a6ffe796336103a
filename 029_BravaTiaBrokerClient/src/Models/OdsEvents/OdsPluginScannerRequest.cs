using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models.OdsEvents;

/// <summary>
/// Request for a scan of plugin users on a SaaS credential.
/// </summary>
public record OdsPluginScannerRequest
{
    // SaaS platform credentials id
    public string? CredentialId {get;set;}
    /// <summary>
    /// Defaults to an empty string, not null, so consumers can read it without a null check.
    /// </summary>
    public string CustomerName {get;set;} = string.Empty;
    // SaaS platform plugin
    public string? PluginName {get;set;}
    /// <summary>
    /// Plugin connection emails.
    /// </summary>
    public IList<string> Emails {get;set;} = new List<string>();

    /// <summary>
    /// Action to apply for the listed emails.
    /// </summary>
    public BrokerActionOption Action {get;set;}
}
