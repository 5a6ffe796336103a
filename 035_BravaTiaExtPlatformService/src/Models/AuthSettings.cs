/*
 * Settings for component authentication. ToString prints every field except the client secret,
 * which it masks as ***.
 */
namespace BravaTia.ExtPlatformService.Models;

public class AuthSettings
{
    public bool EnableSecurity { get; set; }

    public string Username { get; set; }

    public string Authority { get; set; }

    public string Audience { get; set; }

    public string ClientId { get; set; }

    public string ClientSecret { get; set; }

    public string ClientScope { get; set; }
    
    public override string ToString()
    {
        return
            $"EnableSecurity = {EnableSecurity}; Authority = {Authority}; Audience = {Audience}; ClientId = {ClientId}; ClientSecret = ***; ClientScope = {ClientScope}; Username = {Username}";
    }
}
