namespace BravaTia.Auth
{
    /// <summary>
    /// The "Auth" settings of a BravaTia component: whether its API is secured, the identity server
    /// (Authority) whose tokens it accepts for its Audience, and the client credentials, scope and
    /// token endpoint with which it asks that server for tokens of its own.
    /// </summary>
    public class AuthSettings
    {
        public bool EnableSecurity { get; set; }
        public string Username { get; set; }
        public string Authority { get; set; }
        public string Audience { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string ClientScope { get; set; }
        public string TokenEndpoint { get; set; }

        /// <summary>
        /// ClientSecret is masked so that logging this object never prints the secret.
        /// </summary>
        public override string ToString() =>
            $"EnableSecurity = {EnableSecurity}; Authority = {Authority}; Audience = {Audience}; ClientId = {ClientId}; ClientSecret = ***; ClientScope = {ClientScope}; TokenEndpoint = {TokenEndpoint}; Username = {Username}";
    }
}
