/*
 * Plain data holding the client credentials together with the security and cloud mode switches.
 */
namespace BravaTia.Shared.Models.Config;

public class ClientCredentials
{
    public bool UseSecurity { get; set; }
    public string CloudLocation { get; set; }
    public string ClientId { get; set; }
    public string ClientSecret { get; set; }
    public bool IsCloudMode { get; set; }
}
