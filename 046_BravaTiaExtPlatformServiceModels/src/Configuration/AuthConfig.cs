namespace BravaTia.ExtPlatformService.Models.Configuration
{
    /// <summary>
    /// The "Auth" section: every key that BravaTia.Auth.AuthSettings reads, plus the token request
    /// scope (AuthScope) and the name of the HttpClient that carries the token (AuthClientName).
    /// </summary>
    public class AuthConfig
    {
        public bool EnableSecurity { get; set; }
        public string Username { get; set; }
        public string Authority { get; set; }
        public string Audience { get; set; }
        public string TokenEndpoint { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string ClientScope { get; set; }
        public string AuthScope { get; set; }
        public string AuthClientName { get; set; }
    }
}
