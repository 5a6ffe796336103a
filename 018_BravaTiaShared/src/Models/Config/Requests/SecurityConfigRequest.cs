/*
 * Carries one switch for the PKCE flow.
 */
namespace BravaTia.Shared.Models.Config.Requests;

public class SecurityConfigRequest
{
    public bool UsePkceFlow { get; set; }
}
