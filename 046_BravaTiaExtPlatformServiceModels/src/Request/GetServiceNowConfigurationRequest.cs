using BravaTia.ExtPlatformService.Models.Enum;

namespace BravaTia.ExtPlatformService.Models.Request
{
    /// <summary>
    /// A ServiceNow instance and how to authenticate there: Basic (user name and password) or
    /// OAuth2 password grant (also client id, client secret and scope). Password and ClientSecret
    /// may come encrypted with EncryptKeys.
    /// </summary>
    public class GetServiceNowConfigurationRequest
    {
        public string ServiceNowUrl { get; set; }
        public ServiceNowAuthenticationMethods AuthenticationMethod { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Scope { get; set; }
    }
}
