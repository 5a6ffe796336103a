/*
 * Holds one ServiceNow instance's connection settings plus the OAuth token obtained for it. Init
 * copies a configuration request into the object and resets any token.
 */
using IdentityModel.Client;
using BravaTia.ExtPlatformService.Models.Enum;
using BravaTia.ExtPlatformService.Models.Request;

namespace BravaTia.ExtPlatformService.Common.Services.OAuth
{
    public class ServiceNowCredentials
    {
        public const string SERVICE_NOW_SCOPE = "useraccount";

        public string ServiceNowUrl { get; set; }
        public ServiceNowAuthenticationMethods AuthenticationMethod { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Scope { get; set; }
        public TokenResponse Token { get; set; }

 
        public void Init(GetServiceNowConfigurationRequest request)
        {
            this.ServiceNowUrl = request.ServiceNowUrl;
            this.AuthenticationMethod = request.AuthenticationMethod;
            this.UserName = request.UserName;
            this.Password = request.Password;
            this.ClientId = request.ClientId;
            this.ClientSecret = request.ClientSecret;
            // Only a null scope falls back to "useraccount"; an empty string is kept as is.
            this.Scope = request.Scope ?? SERVICE_NOW_SCOPE;
            // Clearing the token makes the next OAuth2 send fetch a new one with these
            // credentials.
            this.Token = null;
        }
    }
}
