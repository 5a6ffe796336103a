/*
 * Plain data for cloud and security mode, PKCE use, the identity URL and the client id.
 */
namespace BravaTia.Shared.Models.Config;

public class EusConfig
{
    public bool IsCloud { get; set; }
    public bool UseSecurity { get; set; }
    public bool UsePkceFlow { get; set; }
    public string IdentityUrl { get; set; }
    public string ClientId { get; set; }
}
