/*
 * Holds a client id, client secret and tenant id for this platform; all three start null.
 */
namespace BravaTia.Ldap.Models.DTOs.PlatformsCredentialsService
{
    public class FrontEggCredentials
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string TenantId { get; set; }
    }
}
