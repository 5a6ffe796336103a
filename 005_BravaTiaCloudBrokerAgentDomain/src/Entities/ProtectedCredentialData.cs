namespace BravaTia.CloudBrokerAgent.Domain.Entities;

/// <summary>
/// A vendor login kept in the protected data file; Id is the credential's id.
/// </summary>
public class ProtectedCredentialData : BaseEntityExt
{
    public string? UserName { get; set; }
    public string? Password { get; set; }
    public string? AccountUrl { get; set; }
    public int PluginType { get; set; }
}
