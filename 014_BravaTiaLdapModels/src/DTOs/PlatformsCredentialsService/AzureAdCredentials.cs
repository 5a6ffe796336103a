/*
 * Carries the client id, secret, tenant id and app URL as one platform's credential set; every
 * field starts null.
 */
namespace BravaTia.Ldap.Models.DTOs.PlatformsCredentialsService
{
    public class AzureAdCredentials
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string TenantId { get; set; }
        public string AppUrl { get; set; }
    }
}
